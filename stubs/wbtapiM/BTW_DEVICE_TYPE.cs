// Stand-in for the Bluetooth stack's managed API (wbtapiM): the kinds of paired device.
namespace wbtapiM
{
    public enum BTW_DEVICE_TYPE
    {
        BTW_DEVICE_TYPE_UNKNOWN,
        BTW_DEVICE_TYPE_PHONE,
        BTW_DEVICE_TYPE_MODEM,
        BTW_DEVICE_TYPE_COMPUTER,
        BTW_DEVICE_TYPE_LAPTOP,
        BTW_DEVICE_TYPE_KEYBOARD,
        BTW_DEVICE_TYPE_MONOHEADSET,
        BTW_DEVICE_TYPE_STEREOHEADSET,
        BTW_DEVICE_TYPE_UNIVERSAL,
        BTW_DEVICE_TYPE_PDA,
        BTW_DEVICE_TYPE_HIFI_AUDIO,
        BTW_DEVICE_TYPE_IMAGING,
        BTW_DEVICE_TYPE_PROXIMITY_FOB
    }
}
