// Stand-in for the string-hiding helper some views call (Obfuscar.hc(id), in SchedulerControl
// also under the name n). It decodes nothing: each id gets its own placeholder text, so the
// calls run (dependency-property names, property names, messages) without the hidden strings.
internal static class Obfuscar
{
    internal static string hc(int id) => "Hidden" + (uint)id;
}
