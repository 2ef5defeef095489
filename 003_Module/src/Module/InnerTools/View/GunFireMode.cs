




/*
 * Fire modes 0 to 2; with no modifier the enum is assembly-internal.
 */
namespace Module.InnerTools.View
{
    enum GunFireMode
    {
        single = 0,
        many = 1,
        continuous = 2

    }
}
