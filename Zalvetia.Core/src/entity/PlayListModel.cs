/*
 * A playlist entry placed by its zero-based sort value. CompareTo orders by sort, and index is the
 * one-based position. IsCurrentPlay compares sort with currentPlaySong, which starts at -1, so no
 * entry is current until it is set.
 */
using Zalvetia.Core.utils;
namespace Zalvetia.Core.entity;

public class PlayListModel: IComparable<PlayListModel>
{
    public int currentPlaySong { set; get; } = -1;

    public string name { set; get; }

    public int size { set; get; }

    public int sort { set; get; }

    public int count { set; get; }

    public string key { set; get; }

    public int status { set; get; }

    public int sum { set; get; }

    public string time { set; get; }

    public bool IsCurrentPlay
    {
        get {
            return this.sort == this.currentPlaySong;
        }
    }
    public int index
    {
        get { return sort + 1; }
    }

    public string VideoNameWithoutSuffix
    {
        // Removes every ".mp4" case-sensitively, so "a.MP4" stays unchanged, and a null name
        // throws.
        get { return name.Replace(".mp4", ""); }
    }

    public int CompareTo(PlayListModel other)
    {
        return sort.CompareTo(other.sort);
    }
    
    public override string ToString()
    {
        return MessageUtils.serializeObject(this);
    }
}
