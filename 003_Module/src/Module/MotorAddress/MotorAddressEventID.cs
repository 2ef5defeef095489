
/*
 * Motor address event ids, implicitly numbered from SendAddressFlag 0 to 3.
 */
namespace Module.MotorAddress
{
    public enum MotorAddressEventID
    {
        SendAddressFlag = 0,
        AddressProgress,
        SendMotorTest,
        SendUnderpanControlMode
    }
}
