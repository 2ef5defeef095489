namespace BRIREREL
{
    // Values the app sends to or reads from the robot as numbers.

    /// <summary>The armour LEDs as a bit mask; Custom is the LED that "all" leaves out.</summary>
    public enum BRIRERELArmorLED
    {
        armor_led_id_1 = 1 << 0,
        armor_led_id_2 = 1 << 1,
        armor_led_id_3 = 1 << 2,
        armor_led_id_4 = 1 << 3,
        armor_led_id_5 = 1 << 4,
        armor_led_id_6 = 1 << 5,
        armor_led_id_all = 0x3F,
        BRIRERELArmorLEDAll = armor_led_id_all,
        BRIRERELArmorLEDCustom = 1 << 6,
    }

    public enum BRIRERELCameraMode
    {
        CAMERA_MODE_CAPTURE = 0,
        CAMERA_MODE_RECORD_VIDEO = 1,
    }

    public enum BRIRERELPlayerID
    {
        kPlayerNumber_0 = 0,
        kPlayerNumber_1 = 1,
        kPlayerNumber_2 = 2,
        kPlayerNumber_3 = 3,
        kPlayerNumber_4 = 4,
        kPlayerNumber_5 = 5,
        kPlayerNumber_6 = 6,
        kPlayerNumber_7 = 7,
        kPlayerNumber_8 = 8,
        kPlayerNumber_9 = 9,
    }

    public enum BRIRERELArmControlMode
    {
        Mute = 0,
        Work = 1,
        Invalid = 255,
    }
}
