/*
 * Parts slot numbers match the car slots up to 5, with a single free slot at 6.
 */
namespace JalvoDex.Protocol {
	public enum PartsSlotType { Engine = 1, Transmission = 2, Tire = 3, Nitro = 4, Ecu = 5, Free = 6 }
}
