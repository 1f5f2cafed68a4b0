/*
 * Car slot numbers start at 1, with two free slots at 6 and 7.
 */
namespace JalvoDex.Protocol {
	public enum CarSlotType { Engine = 1, Transmission = 2, Tire = 3, Nitro = 4, Ecu = 5, Free1 = 6, Free2 = 7 }
}
