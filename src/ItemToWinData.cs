/// <summary>
/// A shop item that a rewarded ad can give away: its item group, id, chance in percent and shop
/// price.
/// </summary>
public class ItemToWinData {

	public string groupName;
	public int id;
	public float probability;
	public int cost;

	public ItemToWinData(string groupName, int id, float probability, int cost){
		this.groupName = groupName;
		this.id = id;
		this.probability = probability;
		this.cost = cost;
	}
}
