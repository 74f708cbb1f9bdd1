/*
 * Holds ARM, MCU and FPGA version strings, each defaulting to empty, and renders them as JSON. The
 * private field is not part of that JSON.
 */
using Zalvetia.Core.utils;

namespace Zalvetia.Core.entity;

public class ArmVersinModel
{
    public string ARM { set; get; } = "";

    public string MCU { set; get; } = "";

    public string FPGA { set; get; } = "";


    private string armVersion = "";

    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
