/*
 * Internal holder for a single integer color value.
 */
namespace Zalvetia.Core.entity;

class Tone
{
    public int color { set; get; }
}
