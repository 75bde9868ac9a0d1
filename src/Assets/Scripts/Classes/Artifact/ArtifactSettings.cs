/*
 * Holds every artifact set as one asset.
 */
using UnityEngine;

public class ArtifactSettings : ScriptableObject 
{
	public ArtifactSetData[] allArtifactSets;
}
