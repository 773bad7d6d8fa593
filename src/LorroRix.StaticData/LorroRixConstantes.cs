/*
 * Shared constants: the serializer switch, the default car colour as a hex string, a WPF pack URI
 * prefix for images, and two column names.
 */
namespace LorroRix.StaticData
{
    public static class LorroRixConstantes
    {
        public const bool UseProtobufSerializer = true;
        public const string DefaultCarColor = "#428AFF";
        public const string ImagesPath = @"pack://application:,,,/LorroRix.Client.View;component/Images/";
        public const string ColumnNameArgument = "Argument";
        public const string ColumnNameValue = "Value";
    }
}
