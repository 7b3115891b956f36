/*
 * Asset holding the list of colour sets from which StageColorManager picks one by index.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu (fileName = "StageData", menuName = "ScriptableObject/BlockColorData")]
public class StageColorData : ScriptableObject {
	public List<StageColor> BlockColorList = new List<StageColor> ();
}
