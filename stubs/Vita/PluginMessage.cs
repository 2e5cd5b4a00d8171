// Stand-in for the PS Vita "adhoc" native plug-in's message struct (NetworkManager reads it through
// [DllImport("adhoc")] PrxGetFirstMessage; the plug-in itself isn't here, so those calls fail with DllNotFoundException).
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct PluginMessage
{
    public int eventdata;
    public int message_ipaddr;
}
