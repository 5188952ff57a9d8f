/// <summary>
/// Something that happened in a match; events are pooled, so handlers must not keep them.
/// </summary>
public class MatchEvent : Pools.Poolable {
	public object sender;

	public virtual void init(bool isPooled) {
	}

	public virtual void recycled() {
		sender = null;
	}
}
