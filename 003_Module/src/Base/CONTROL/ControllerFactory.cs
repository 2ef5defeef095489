/*
 * Maps a ConnectMode to the RealController or UnRealController singleton, and returns null for any
 * other mode value.
 */
namespace Base.CONTROL
{
    public static class ControllerFactory
    {
        public static IControl GetControl(ConnectMode mode)
        {
            IControl control = null;
            switch (mode)
            {
                case ConnectMode.Real:
                    control = RealController.Instance;
                    break;
                case ConnectMode.UnReal:
                    control = UnRealController.Instance;
                    break;
            }
            return control;
        }
    }
}
