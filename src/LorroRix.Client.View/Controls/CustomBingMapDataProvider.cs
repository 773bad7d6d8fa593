/*
 * Bing map data provider that differs from its DevExpress base only by returning false from
 * ShouldShowInvalidKeyMessage.
 */
using DevExpress.Xpf.Map;

namespace LorroRix.Client.View.Controls
{
    public class CustomBingMapDataProvider : BingMapDataProvider
    {
        public CustomBingMapDataProvider()
        {
        }

        protected override bool ShouldShowInvalidKeyMessage => false;
    }
}
