/*
 * Check status values 0 to 3; with no access modifier the enum is assembly-internal.
 */
namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// 检查状态
    /// </summary>
    enum CheckingState
    {
        Start = 0,
        Checking = 1,
        CheckFailed = 2,
        CheckSuccece = 3,
    }
}
