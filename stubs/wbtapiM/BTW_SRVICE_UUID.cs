// Stand-in for the Bluetooth stack's managed API (wbtapiM): the services the device window shows icons for.
namespace wbtapiM
{
    public enum BTW_SRVICE_UUID
    {
        BTW_SRVC_PBAP,
        BTW_SRVC_OPP,
        BTW_SRVC_AUDIO_SINK_SERVICE_UUID,
        BTW_SRVC_DUN,
        BTW_SRVC_HFP,
        BTW_SRVC_SPP,
        BTW_SRVC_DIAL_MODEM,
        BTW_SRVC_PAN,
        BTW_SRVC_VDP
    }
}
