/*
 * Save-data shape mapping integer crystal keys to each crystal's saved state.
 */
using System.Collections.Generic;

public class CrystalManagerSaveData
{
	public Dictionary<int, CrystalSaveData> Crystals;
}
