using Atom.LibRecord.Utils;
using Atom.Mvp;
using Atom.Mvp.WebApi;
using LorroRix.IService;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace LorroRix.MediaWebAPI;

/// <summary>
/// Web host the video stream service starts (ServiceVideoStream.StartWebHost): serves the HLS
/// playlist of a recorded sequence and its segment files, at the URLs GetRecordSequenceUrl gives.
/// </summary>
public class MediaWebApiHost : WebApiHost
{
    public override void Start(int port, string baseAddress) => Start<MediaWebApiStartup>(port, baseAddress);
}

public class MediaWebApiStartup
{
    public void ConfigureServices(IServiceCollection services) => services.AddRouting();

    public void Configure(IApplicationBuilder app)
    {
        var srv = MvpKernel.GetInstance().Kernel.Resolve<IServiceVideoStream>();
        app.UseRouting();
        app.UseEndpoints(e =>
        {
            // The playlist names its segments relatively, so they are read from the same folder URL.
            e.MapGet("stream/{streamId:guid}/{sequenceId:guid}/hls.m3u8", async (Guid streamId, Guid sequenceId) =>
                await srv.GetPlayList(streamId, sequenceId) is string m3u8 ? Results.Text(m3u8, HlsFileGenerator.M3U8ContentType) : Results.NotFound());
            e.MapGet("stream/{streamId:guid}/{sequenceId:guid}/{fileName}", (Guid streamId, Guid sequenceId, string fileName) =>
                srv.GetFilePath(streamId, sequenceId, fileName) is string path && File.Exists(path) ? Results.File(Path.GetFullPath(path), "video/mp2t") : Results.NotFound());
        });
    }
}
