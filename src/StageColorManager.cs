/*
 * Colours a stage's blocks from one entry of StageColorData and picks a background image. SetIndex
 * chooses the entry through RandomFactory and must run before SetBlockColors. SetBlockColors
 * stores that entry and handles the low block and each high block in turn. For each it finds the
 * body and cut-face materials by name substring, tints them, and passes the light colours to the
 * block's EmissionController. GetHigherColor reads the stored entry, so it needs SetBlockColors
 * first.
 */
using HyperCasual;
using System.Linq;
using UnityEngine;

public class StageColorManager : MonoBehaviour {
	StageColorData stageColorData;
	const string BLOCK = "out_color";
	const string CUTTING_SURFACE = "in_color";
	const string BLIGHT = "line_color";
	const string EMISSION_COLOR = "_EmissionColor";
	const string BACKGROUND = "BackGround";
	const string HIGHER_BACKGROUND_COLOR = "Color_2447FC6B";
	const string ALBEDO_COLOR = "_Color";
	Material targetMaterial;
	Material cuttingSurfaceMaterial;
	Material bgMaterial;

	StageColor scData;
	int index;

	static readonly string BG_COLOR = "Color_CE667CE3";
	static readonly string BG_COLOR_OPTION = "Color_26381D11";

	//プロパティ

	public StageColorData StageColorData {
		get {
			if (stageColorData == null) {
				// Looked up lazily from the scene's Game component the first time it is read,
				// unless it was set beforehand.
				stageColorData = FindObjectOfType<Game> ().stageColorData;
			}
			return stageColorData;
		}
		set => stageColorData = value;
	}

	//色を決めるメソッド

	public void SetIndex () {
		index = SingletonMonoBehaviour<RandomFactory>.Instance.GetRandomNumberForColor (StageColorData.BlockColorList.Count);
	}

	public void SetBlockColors (GameObject[] highObjects, GameObject lowBlockObject) {
		scData = StageColorData.BlockColorList[index];

		SetBlockMatAndCSMat (lowBlockObject.GetComponent<Renderer> ().materials);
		SetColors (lowBlockObject, scData.lowerBlockColor);

		for (int i = 0; i < highObjects.Count (); i++) {
			SetBlockMatAndCSMat (highObjects[i].GetComponent<Renderer> ().materials);
			// High blocks cycle through the entry's colours: with three colours, the block at i =
			// 4 gets colour 1.
			SetColors (highObjects[i], scData.higherBlockColors[i % scData.higherBlockColors.Count ()]);
		}
	}

	public Color GetHigherColor () {
		return scData.higherBlockColors[0];
	}

	//ブロックの上の面と切断面のマテリアルを返すだけ。
	void SetBlockMatAndCSMat (Material[] materials) {
		foreach (Material mat in materials) {
			if (mat.name.Contains (BLOCK)) {
				targetMaterial = mat;
			}
			if (mat.name.Contains (CUTTING_SURFACE)) {
				cuttingSurfaceMaterial = mat;
			}
		}
	}

	//ブロックの色とライトと切断面の色を設定する。
	void SetColors (GameObject targetObject, Color blockSurfaceColor) {
		if (targetMaterial != null) {
			targetMaterial.SetColor (ALBEDO_COLOR, blockSurfaceColor);
		}
		if (cuttingSurfaceMaterial != null) {
			cuttingSurfaceMaterial.SetColor (ALBEDO_COLOR, scData.cuttingSurfaceColor);
		}
		//ここで、EmissionControllerにばーん。
		EmissionController emisCont = targetObject.GetComponent<EmissionController> ();
		// Every block passed in must carry an EmissionController, since the result is used without
		// a null check.
		emisCont.InitializeLightColors (scData.darkLightColor, scData.shineLightColor, scData.blightBlockColor);
	}

	public void SetBackGroundColor () {
		GameObject backGround = GameObject.FindGameObjectWithTag (BACKGROUND);
		Sprite bgSprite = backGround.GetComponent<UnityEngine.UI.Image> ().sprite;

		//背景画像
		int bgnum = Random.Range (1, 6);
		// Random.Range with ints excludes the upper bound, so one of Bg/1 to Bg/5 is loaded.
		bgSprite = Resources.Load<Sprite> ("Bg/" + bgnum);
		backGround.GetComponent<UnityEngine.UI.Image> ().sprite = bgSprite;
	}
}
