/*
 * Internal account event kinds: login, logout, profile query and profile update, 0 to 3.
 */
using UnityEngine;
using LOGIC;
using COMMON;

namespace Base.AppService
{
    internal enum AccountEvent
    {
        User_Login = 0,
        User_Logout,
        User_QueryProfile,
        User_UpdateProfile,
    }
}
