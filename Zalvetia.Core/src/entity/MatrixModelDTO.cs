/*
 * Pairs a matrix key with the Device objects in it. The constructor stores the given list
 * reference, not a copy.
 */
using Zalvetia.Core.connectivity;

namespace Zalvetia.Core.entity;

public class MatrixModelDTO
{
    public string MatrixKey { set; get; }

    public List<Device> devices { set; get; }

    public MatrixModelDTO(string matrixKey, List<Device> devices)
    {
        MatrixKey = matrixKey;
        this.devices = devices;
    }
}
