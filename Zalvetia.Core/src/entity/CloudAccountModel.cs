/*
 * Account and password pair whose ToString gives its JSON, keyed by the lowercase property names.
 */
using Zalvetia.Core.utils;

namespace Zalvetia.Core.entity;

public class CloudAccountModel
{
    public string account { set; get; }

    public string pwd { set; get; }

        
    
    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
