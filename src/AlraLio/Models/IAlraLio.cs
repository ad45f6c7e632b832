/*
 * Declares one member, InterfaceRefresh, which takes no arguments and returns nothing.
 */
namespace AlraLio.Models
{
    public interface IAlraLio
    {
        void InterfaceRefresh();
    }
}
