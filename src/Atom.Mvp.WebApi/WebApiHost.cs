/*
 * Base for starting and stopping a Kestrel web host that serves a given startup class. Each start
 * method first builds the host in one of two configure methods, which store the port, address and
 * protocol in fields that CurrentWebApiUri reads. It then registers AfterStarting on the host's
 * ApplicationStarted token and runs the host. Start<TStartup> returns while the host keeps
 * running, and the StartSynchrone overloads block until it shuts down. Stop disposes whichever
 * host was built last.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;

namespace Atom.Mvp.WebApi
{
    public abstract class WebApiHost
    {
        #region Fields

        private int _httpPort;
        private string _baseAddress;
        private string _certificatPwd;
        private string _certificatPfxPath;

        /// <summary>
        /// This is null until ConfigureStart or ConfigureStartWithProtocol runs, and it is replaced
        /// on each start.
        /// </summary>
        private IWebHost _hostDisposable;

        #endregion
        #region Methods

        public abstract void Start(int port, string baseAddress);
        #endregion

        public WebApiHost()
        {
        }
        /// <summary>
        /// Only ConfigureStartWithProtocol changes this value, so the other start paths keep the
        /// previous one, which is "http" at first.
        /// </summary>
        private string _protocol = "http";

        public string CurrentWebApiUri => $"{_protocol}://{_baseAddress ?? string.Empty}:{_httpPort}";

        /// <summary>
        /// The property is read when ApplicationStarted fires, not when the callback is registered,
        /// so it can be set any time before the host finishes starting.
        /// </summary>
        public Action AfterStarting { get; set; }

        public void Stop()
        {
            try
            {
                // This does nothing before a host is built, and errors during disposal are
                // ignored.
                _hostDisposable?.Dispose();
            }
            catch (Exception)
            {
            }
        }
        protected virtual void Start<TStartup>(int port, string baseAddress)
            where TStartup : class
        {
            ConfigureStart<TStartup>(port, baseAddress);

            var hostApplicationLifetime = _hostDisposable.Services.GetService<IHostApplicationLifetime>();
            if (hostApplicationLifetime != null)
            {
                var hostApplicationStartedToken = hostApplicationLifetime.ApplicationStarted;
                hostApplicationStartedToken.Register(() =>
                {
                    AfterStarting?.Invoke();
                });
            }

            // The returned task is not awaited, so this method returns while the host keeps
            // running in the background.
            _hostDisposable.RunAsync();
        }
        protected virtual void StartSynchrone<TStartup>(int port, string baseAddress)
            where TStartup : class
        {
            ConfigureStart<TStartup>(port, baseAddress);

            var hostApplicationLifetime = _hostDisposable.Services.GetService<IHostApplicationLifetime>();
            hostApplicationLifetime?.ApplicationStarted.Register(() =>
            {
                AfterStarting?.Invoke();
            });

            // This blocks the calling thread until the host shuts down.
            _hostDisposable.Run();
        }
        protected virtual void StartSynchrone<TStartup>(int port, string protocol, string baseAddress, string certificatPwd, string certificatPfxPath)
            where TStartup : class
        {
            ConfigureStartWithProtocol<TStartup>(port, protocol, baseAddress, certificatPwd, certificatPfxPath);

            var hostApplicationLifetime = _hostDisposable.Services.GetService<IHostApplicationLifetime>();
            hostApplicationLifetime?.ApplicationStarted.Register(() =>
            {
                AfterStarting?.Invoke();
            });

            _hostDisposable.Run();
        }

        private void ConfigureStart<TStartup>(int port, string baseAddress)
            where TStartup : class
        {
            // Only negative ports fall back to 9000; 0 is kept as given.
            _httpPort = port < 0 ? 9000 : port;
            _baseAddress = baseAddress;

            if (string.IsNullOrEmpty(_baseAddress))
            {
                _baseAddress = "localhost";
            }

            var webApiUri = CurrentWebApiUri;
            _hostDisposable = WebHost.CreateDefaultBuilder()
                .UseKestrel()
                .UseStartup<TStartup>()
                .UseUrls(webApiUri)
                .Build();
        }
        private void ConfigureStartWithProtocol<TStartup>(int httpPort, string protocol, string baseAddress, string certificatPwd, string certificatPfxPath)
            where TStartup : class
        {
            _httpPort = httpPort < 0 ? 9000 : httpPort;
            // An empty protocol means http, and any value other than http, in any case, selects
            // HTTPS below.
            _protocol = string.IsNullOrEmpty(protocol) ? "http" : protocol;
            _baseAddress = baseAddress;
            _certificatPfxPath = certificatPfxPath;
            _certificatPwd = certificatPwd;

            if (string.IsNullOrEmpty(_baseAddress))
            {
                _baseAddress = "localhost";
            }

            // In Kestrel, endpoints set inside UseKestrel take precedence over UseUrls, so the
            // listeners come from ListenAnyIP.
            _hostDisposable = WebHost.CreateDefaultBuilder()
                .UseKestrel(options =>
                {
                    if (_protocol.Equals("http", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // This binds every network interface, not only _baseAddress.
                        options.ListenAnyIP(_httpPort);
                    }
                    else
                    {
                        options.ListenAnyIP(_httpPort, listenOptions =>
                        {
                            try
                            {
                                // The PFX file is used only when both the path and the password
                                // are set; otherwise Kestrel's default certificate is used.
                                if (!string.IsNullOrEmpty(_certificatPwd) && !string.IsNullOrEmpty(_certificatPfxPath))
                                {
                                    listenOptions.UseHttps(_certificatPfxPath, _certificatPwd);
                                }
                                else
                                {
                                    listenOptions.UseHttps();
                                }
                            }
                            catch (Exception ex)
                            {
                                // The rethrown exception keeps only the original message, not the
                                // inner exception.
                                throw new Exception($"Error with the HTTPS configuration: {ex.Message}");
                            }
                        });
                    }
                })
                .UseStartup<TStartup>()
                .UseUrls(CurrentWebApiUri)
                .Build();
        }
    }
}
