/*
 * Launches an Excel add-in installer shipped under the application's ExcelAddin folder and reads
 * the version of the packed add-in file there. Both methods resolve their path through PathTools
 * and return a failure or empty string when the file is absent. Exceptions are logged as warnings
 * rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Atom;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceExcelAddin : Service<LorroRixClientModel>, IServiceExcelAddin
    {
        public ServiceExcelAddin()
        {
        }

        public async Task<Result> InstallExcelAddinAsync(bool x64Version)
        {
            try
            {
                // The Replace picks the installer by flag: true gives ExcelAddin\Installer64.exe,
                // false leaves ExcelAddin\Installer64.vbs unchanged.
                string finalpath = PathTools.GetFullPathFromApplication(@"ExcelAddin\Installer64.vbs".Replace("Installer64.vbs", x64Version ? "Installer64.exe" : "Installer64.vbs"));
                if (!File.Exists(finalpath))
                {
                    return Result.Fail("Excel addin isn't present in client.\r\nPlease restart client and retry.");
                }

                ProcessStartInfo startInfo = new ProcessStartInfo(finalpath);
                // Shell execution lets the operating system open the .vbs script through its
                // associated handler, since it is not itself an executable.
                startInfo.UseShellExecute = true;
                startInfo.CreateNoWindow = false;

                // Success means only that the process started; the installer's completion and exit
                // code are not awaited.
                await Task.Run(() => Process.Start(startInfo));
                return Result.Ok();
            }
            catch (Exception ex)
            {
                string msg = "Error occured during Excel AddIn installation." + Environment.NewLine + ex.Message;
                Logger.Warn(GetType().Name + " : " + ex.Message);
                return Result.Fail(msg);
            }
        }

        public string GetExcelAddinVersion()
        {
            try
            {
                var path = PathTools.GetFullPathFromApplication(@"ExcelAddin\LorroRixExcelDnaAddIn64-packed.xll");

                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                // Loads the add-in into the current process as a managed assembly; a file that
                // cannot load lands in the catch and yields an empty string.
                var assembly = System.Reflection.Assembly.LoadFile(path);
                if (assembly == null)
                {
                    return string.Empty;
                }
                // Returns null rather than empty when the assembly carries no version.
                return assembly.GetName()?.Version?.ToString();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " : " + ex.Message);
                return string.Empty;
            }
        }
    }
}
