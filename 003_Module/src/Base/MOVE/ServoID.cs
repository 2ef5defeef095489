namespace Base.MOVE
{
    /// <summary>
    /// The IDs a servo can be addressed to (1-4), as the servo addressing view offers them.
    /// </summary>
    public enum ServoID : byte
    {
        SERVO_1 = 1,
        SERVO_2,
        SERVO_3,
        SERVO_4,
    }
}
