/*
 * Domain and port kept as strings, both defaulting to empty, with ToString giving their JSON.
 */
using Zalvetia.Core.utils;

namespace Zalvetia.Core.entity;

public class DomainModel
{
    public string domain { set; get; } = "";

    public string port { set; get; } = "";


    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
