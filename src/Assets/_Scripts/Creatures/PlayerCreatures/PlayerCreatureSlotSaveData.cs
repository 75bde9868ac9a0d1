/*
 * Adds the Evols integer list to the saved slot level; the list starts empty.
 */
using System.Collections.Generic;

public class PlayerCreatureSlotSaveData : CreatureSlotSaveData
{
	public List<int> Evols = new List<int>();
}
