/*
 * Holds inspector-assigned Transforms for a device's parts: camera, chassis, battery, four ESC
 * slots, gimbal, water gun and six armor pieces; it has no behaviour.
 */
using UnityEngine;

public class DeviceModule : MonoBehaviour
{
    public Transform mDeviceCamera;

    public Transform mDeviceChassis;

    public Transform mDeviceBattery;

    public Transform mDeviceESC0;

    public Transform mDeviceESC1;

    public Transform mDeviceESC2;

    public Transform mDeviceESC3;

    public Transform mDeviceGimbal;

    public Transform mDeviceWaterGun;

    public Transform mDeviceBackArmor;

    public Transform mDeviceFrontArmor;

    public Transform mDeviceLeftArmor;

    public Transform mDeviceRightArmor;

    public Transform mDeviceLeftHeadArmor;

    public Transform mDeviceRightHeadArmor;
}
