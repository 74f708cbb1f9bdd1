/*
 * SSID and key pair whose ToString returns its JSON.
 */
using Zalvetia.Core.utils;

namespace Zalvetia.Core.entity;

public class WifiModel
{
    public string ssid { set; get; }
    
    public string key{ set; get; }
    
    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
