using System.Reflection;

namespace Atom.Core
{
    /// <summary>
    /// Information of the entry assembly (the program that runs).
    /// </summary>
    public static class AtomAssemblyInfo
    {
        private static Assembly App => Assembly.GetEntryAssembly() ?? typeof(AtomAssemblyInfo).Assembly;

        public static string AssemblyVersion => App.GetName().Version?.ToString() ?? string.Empty;

        public static string AssemblyProduct => App.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty;

        public static string AssemblyCopyright => App.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public static string AssemblyCompany => App.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty;

        public static string AssemblyDescription => App.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? string.Empty;
    }
}
