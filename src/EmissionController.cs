/*
 * Tweens emission glow on two materials of this object's renderer with DOTween. Awake picks the
 * materials by name, so InitializeLightColors must run after it to set the colors for the "line"
 * material. The "line" material fades between dark and shiny, and the "out_color" material pulses
 * its emission brightness. Block tweens share one Sequence field, and each new one kills the
 * previous, so the latest call wins.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class EmissionController : MonoBehaviour
{
    private Color darkColor;
    private Color shinyColor;
    private Color blockdarkColor;
    private Color blockShinyColor;
    private Color blightBlockColor;
    private Material material;
    private Material blockMaterial;

    private const float targetV = 3;
    private float firstV;

    private const string BLIGHT = "line";
    private const string BLOCK = "out_color";
    private const string COLOR = "_Color";
    private const string EMISSION = "_EMISSION";
    private const string EMISSION_COLOR = "_EmissionColor";

    private Sequence blockAttractSequence;
    private float turnOffSpeed = 1.7f;
    private float turnOnSpeed = 1.0f;

    private void Awake()
    {
        Material[] materials = this.gameObject.GetComponent<Renderer>().materials;
        foreach(Material mat in materials)
        {
            // If several materials match, the last one in renderer order is kept.
            if (mat.name.StartsWith(BLIGHT))
            {
                material = mat;
                Debug.Log("Blight mat:"+material.name);
            }
            else if(mat.name.Contains(BLOCK))
            {
                blockMaterial = mat;
                Debug.Log("Block mat:" + blockMaterial.name);


                blockShinyColor = blockMaterial.GetColor(COLOR);
                //HSVに変換して明るさを調整しrgbに戻す
                Color.RGBToHSV(blockShinyColor, out float H, out float S, out float V);
                // Keeps hue and saturation but fixes brightness. For example, a base color with V
                // 0.9 gives blockShinyColor at V 0.2 and blockdarkColor at V 0.
                V = .2f;
                blockShinyColor = Color.HSVToRGB(H, S, V);
                V = 0f;
                blockdarkColor = Color.HSVToRGB(H, S, V);
                // Block glow stays off until a block sequence enables the keyword.
                blockMaterial.DisableKeyword(EMISSION);
            }
        }
    }

    public void InitializeLightColors(Color darkColor, Color shinyColor, Color blightBlockColor)
    {
        this.darkColor = darkColor;
        this.shinyColor = shinyColor;
        this.blightBlockColor = blightBlockColor;

        // Without a line material the colors are stored, but nothing is lit.
        if (material != null)
        {
            material.EnableKeyword(EMISSION);
            material.SetColor(EMISSION_COLOR, this.darkColor);
        }
    }

    public void TurnOnTheLight()
    {
        if (material == null) return;
        // Lerps over turnOnSpeed seconds from 0 to 1. No tween handle is kept, so overlapping on
        // and off fades both write the color.
        DOTween.To(() => 0f, t =>
        {
            material.SetColor(EMISSION_COLOR, Color.Lerp(darkColor, shinyColor, t));
        }, 1.0f, turnOnSpeed);
    }

    public void TurnOffTheLight()
    {
        if (material == null) return;
        DOTween.To(() => 0f, t =>
        {
            material.SetColor(EMISSION_COLOR, Color.Lerp(shinyColor, darkColor, t));
        }, 1.0f, turnOffSpeed);
    }

    public void AttractReadyTurnOnColor()
    {
        if (blockMaterial == null) return;

        // The sequence below keeps only this color's hue and saturation. Brightness then rises
        // from 0 to 0.8 in 0.1 s.
        blockMaterial.SetColor(EMISSION_COLOR, blightBlockColor);
        PlayBlockSurfaceTurnOnSequence(0.8f, 0.1f);

    }

    private void TurnOnColor()
    {
        PlayBlockSurfaceTurnOnSequence(0.5f, 0.5f);
    }


    private void PlayBlockSurfaceTurnOnSequence(float targetV, float time)
    {
        blockAttractSequence.Kill(false);

        Debug.Log("Attract Ready!");
        if (blockMaterial == null) return;
        Debug.Log("Block Out Material Exist");


        float H, S, V;

        blockMaterial.EnableKeyword(EMISSION);
        Color color = blockMaterial.GetColor(EMISSION_COLOR);

        //このColorをHSVに変換し、targetVまで光らせる
        Color.RGBToHSV(color, out H, out S, out V);

        // Brightness restarts at 0, so each call rises from black rather than from the current
        // glow.
        V = 0f;
        blockMaterial.EnableKeyword(EMISSION);
        blockAttractSequence = DOTween.Sequence().Append(
                DOTween.To(
                () => V,
                (num) =>
                {
                    V = num;
                    Debug.Log(V);
                    color = Color.HSVToRGB(H, S, V);
                    Debug.Log(color);
                    blockMaterial.SetColor(EMISSION_COLOR, color);

                },
                targetV, time)
            );
        blockAttractSequence.Restart(true, -1);
    }

    public IEnumerator AfterGacchankoAnim()
    {
        TurnOnColor();
        // AttractNotReadyTurnOffColor kills the 0.5 s turn-on after 0.2 s, so the block never
        // reaches full 0.5 brightness.
        yield return new WaitForSeconds(0.2f);
        AttractNotReadyTurnOffColor();
    }

    public void AttractNotReadyTurnOffColor()
    {
        blockAttractSequence.Kill(false);

        Debug.Log("Attract NOT Ready!");
        if (blockMaterial == null) return;

        Color color = blockMaterial.GetColor(EMISSION_COLOR);
        // Starts from the current brightness, so the fade continues from whatever an interrupted
        // turn-on reached, down to 0 in 0.4 s.
        Color.RGBToHSV(color, out float H, out float S, out float V);


        blockAttractSequence = DOTween.Sequence().Append(
                DOTween.To(
                () => V,
                (num) =>
                {
                    V = num;
                    color = Color.HSVToRGB(H, S, V);
                    blockMaterial.SetColor(EMISSION_COLOR, color);

                },
                0, 0.4f)
            );
        blockAttractSequence.Restart(true, -1);


    }
}
