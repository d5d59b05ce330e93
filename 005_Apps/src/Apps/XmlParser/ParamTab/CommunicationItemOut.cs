/*
 * Declares CommunicationItemOut, a subclass of BridgeItemBase that adds no members of its own.
 */
using GateWayServer;
using Dorderix.Util;
using VM.PlatformSDKCS;

namespace Apps.XmlParser.ParamTab
{
    public class CommunicationItemOut : BridgeItemBase
    {

    }
}
