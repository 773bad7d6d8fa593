/*
 * Delivery order among subscribers of one message: Major first, then Before, Normal and After.
 */
namespace Atom.Office.AddIn.MvpMessage
{
    public enum MsgPriority { Major = 0, Before, Normal, After }
}
