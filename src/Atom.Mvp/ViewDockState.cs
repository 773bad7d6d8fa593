/*
 * Lists the positions a view can take (floating, auto-hidden on a side, docked on a side, as a
 * document or hidden), each pinned to an explicit integer from 0 to 15.
 */
namespace Atom.Mvp
{
    public enum ViewDockState
    {
        /// <summary>
        /// Unknown is the default value of the field.
        /// </summary>
        Unknown = 0,
        Float = 1,
        DockTopAutoHide = 2,
        DockLeftAutoHide = 3,
        DockBottomAutoHide = 4,
        DockRightAutoHide = 5,
        Document = 6,
        DockTop = 7,
        DockLeft = 8,
        DockBottom = 9,
        DockRight = 10,
        Hidden = 11,
        /// <summary>
        /// The four ChildRow1 values come after every plain dock value, numbered 12 to 15.
        /// </summary>
        DockedLeftChildRow1 = 12,
        DockedRightChildRow1 = 13,
        DockedBottomChildRow1 = 14,
        DockedTopChildRow1 = 15,

    }
}
