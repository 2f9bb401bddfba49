/*
 * Lists the six modes for importing into a channel, from Initial to Basket.
 */
namespace BelteLor.Activities.Channel
{
	public enum ImportToChannelMode
	{
		Initial,
		Personnel,
		Institutions,
		Classes,
		Pupils,
		Basket
	}
}
