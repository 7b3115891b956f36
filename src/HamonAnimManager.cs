/*
 * Animates ripple polygons by using DOTween on two shader float properties of their materials: a
 * timer and a transparency. Awake caches each polygon's material, hides the clear polygons and
 * finds the Game component. Start hooks the StageManager events so the looping gameplay sequence
 * is killed when the gacchanko coroutine starts or the stage is cleared. PlayGameClearHamonAnim is
 * an endless coroutine that launches three staggered ripples. StartGamePlayHamonAnimSequence loops
 * two offset ripples until EndGamePlayHamonAnimSequence kills them, and
 * FadeOutGamePlayHamonPolygon then fades and hides both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class HamonAnimManager : MonoBehaviour
{
    /// <summary>
    /// Shader property names passed unchanged to SetFloat and GetFloat, so each material's shader
    /// must expose floats under exactly these names.
    /// </summary>
    private static readonly string TIMER = "Vector1_5F0F5F19";
    private static readonly string TRANSPARENCY = "Vector1_C3CA89D3";
    /// <summary>
    /// The timer runs from 0.6 (clear) or 0.45 (gameplay) down to -0.2, while transparency falls to
    /// 0. Clear ripples last 4 and gameplay ripples last 3.
    /// </summary>
    private static readonly float firstTimerNum = 0.6f;
    private static readonly float firstGamePlayTimerNum = 0.45f;
    private static readonly float targetTimerNum = -0.2f;
    private static readonly float firstTransparency = 1f;
    private static readonly float gamePlayfirstTransparency = 0.6f;
    private static readonly float hamonAnimationLifeTime = 4f;
    private static readonly float gamePlayhamonAnimationLifeTime = 3f;
    private static readonly float hamonAnimationInterval = 0.1f;

    [SerializeField, Header("クリアしたときにながす波紋")]
    private List<GameObject> hamonPolygons;

    [SerializeField, Header("ゲームプレイ中に流す波紋")]
    private GameObject gamePlayHamonPolygon;
    [SerializeField, Header("ゲームプレイ中に流す波紋")]
    private GameObject gamePlayHamonPolygon2;

    private Sequence gamePlayHamonAnimSequence;

    private static readonly float targetTransparency = 0f;

    //クリア時のマテリアル
    private List<Material> gameClearHamonMaterials;

    //ゲームプレイ中に流す波紋
    private Material gamePlayHamonMaterial;
    private Material gamePlayHamonMaterial2;

    private Game game;

    private void Awake()
    {
        //クリア時のマテリアルのリスト化
        gameClearHamonMaterials = new List<Material>();
        for (int i = 0; i < hamonPolygons.Count; i++)
        {
            // Reading Renderer.material gives each renderer its own material instance, so tweening
            // one ripple does not change the others.
            gameClearHamonMaterials.Add(hamonPolygons[i].GetComponent<Renderer>().material);
            hamonPolygons[i].SetActive(false);
        }
        gamePlayHamonMaterial = gamePlayHamonPolygon.GetComponent<Renderer>().material;
        gamePlayHamonMaterial2 = gamePlayHamonPolygon2.GetComponent<Renderer>().material;

        // Game must sit on this same GameObject, because Start reads its StageManager.
        game = this.gameObject.GetComponent<Game>();
    }

    private void Start()
    {
        game.StageManager.onGacchankoCoroutineStart.AddListener(() => EndGamePlayHamonAnimSequence());
        game.StageManager.onGameClear.AddListener(() => EndGamePlayHamonAnimSequence());
    }

    /// <summary>
    /// Requires at least three clear polygons. One ripple starts every 4/3 of a time unit: polygon
    /// 0 at 0, polygon 1 at about 1.33, polygon 2 at about 2.67, and polygon 0 again at 4, when its
    /// previous tween ends. The loop never exits, so the caller has to stop the coroutine.
    /// </summary>
    public IEnumerator PlayGameClearHamonAnim()
    {
        while (true)
        {
            //１つめの波紋
            gameClearHamonMaterials[0].SetFloat(TIMER, firstTimerNum);
            gameClearHamonMaterials[0].SetFloat(TRANSPARENCY, firstTransparency);
            hamonPolygons[0].SetActive(true);
            // These tweens are not stored, so nothing here can kill them early.
            DOTween.To(() => gameClearHamonMaterials[0].GetFloat(TIMER), t => gameClearHamonMaterials[0].SetFloat(TIMER, t), targetTimerNum, hamonAnimationLifeTime);
            DOTween.To(() => gameClearHamonMaterials[0].GetFloat(TRANSPARENCY), t => gameClearHamonMaterials[0].SetFloat(TRANSPARENCY, t), targetTransparency, hamonAnimationLifeTime);

            yield return new WaitForSeconds(hamonAnimationLifeTime / 3);

            //2つめの波紋
            gameClearHamonMaterials[1].SetFloat(TIMER, firstTimerNum);
            gameClearHamonMaterials[1].SetFloat(TRANSPARENCY, firstTransparency);
            hamonPolygons[1].SetActive(true);
            DOTween.To(() => gameClearHamonMaterials[1].GetFloat(TIMER), t => gameClearHamonMaterials[1].SetFloat(TIMER, t), targetTimerNum, hamonAnimationLifeTime);
            DOTween.To(() => gameClearHamonMaterials[1].GetFloat(TRANSPARENCY), t => gameClearHamonMaterials[1].SetFloat(TRANSPARENCY, t), targetTransparency, hamonAnimationLifeTime);

            yield return new WaitForSeconds(hamonAnimationLifeTime / 3);

            //3つめの波紋
            gameClearHamonMaterials[2].SetFloat(TIMER, firstTimerNum);
            gameClearHamonMaterials[2].SetFloat(TRANSPARENCY, firstTransparency);
            hamonPolygons[2].SetActive(true);
            DOTween.To(() => gameClearHamonMaterials[2].GetFloat(TIMER), t => gameClearHamonMaterials[2].SetFloat(TIMER, t), targetTimerNum, hamonAnimationLifeTime);
            DOTween.To(() => gameClearHamonMaterials[2].GetFloat(TRANSPARENCY), t => gameClearHamonMaterials[2].SetFloat(TRANSPARENCY, t), targetTransparency, hamonAnimationLifeTime);

            yield return new WaitForSeconds(hamonAnimationLifeTime / 3);
        }
    }

    public void StartGamePlayHamonAnimSequence()
    {
        gamePlayHamonMaterial.SetFloat(TIMER, firstGamePlayTimerNum);
        gamePlayHamonMaterial.SetFloat(TRANSPARENCY, firstTransparency);
        gamePlayHamonPolygon.SetActive(true);
        gamePlayHamonMaterial2.SetFloat(TIMER, firstGamePlayTimerNum);
        gamePlayHamonMaterial2.SetFloat(TRANSPARENCY, firstTransparency);
        gamePlayHamonPolygon2.SetActive(true);


        // Material 1's timer and transparency run from 0 to 3. Material 2 is inserted at 1.5, and
        // the next Join lines it up with that insert, so it runs from 1.5 to 4.5. The 4.5-long
        // sequence then loops without end.
        gamePlayHamonAnimSequence =
        DOTween.Sequence()
                .Append(
                    DOTween.To(() => GetTimerFloat(gamePlayHamonMaterial), t => gamePlayHamonMaterial.SetFloat(TIMER, t), targetTimerNum, gamePlayhamonAnimationLifeTime)
                ).Join(
                    DOTween.To(() => GetTransparencyFloat(gamePlayHamonMaterial), t => gamePlayHamonMaterial.SetFloat(TRANSPARENCY, t), targetTransparency, gamePlayhamonAnimationLifeTime)
                ).Insert(gamePlayhamonAnimationLifeTime / 2,
                    DOTween.To(() => GetTimerFloat(gamePlayHamonMaterial2), t => gamePlayHamonMaterial2.SetFloat(TIMER, t), targetTimerNum, gamePlayhamonAnimationLifeTime)
                ).Join(
                    DOTween.To(() => GetTransparencyFloat(gamePlayHamonMaterial2), t => gamePlayHamonMaterial2.SetFloat(TRANSPARENCY, t), targetTransparency, gamePlayhamonAnimationLifeTime)
                ).SetLoops(-1);
        // Restart plays the new sequence from its beginning.
        gamePlayHamonAnimSequence.Restart();
    }

    /// <summary>
    /// Used as a tween getter: it first writes 0.6 to the material, so the transparency tween
    /// starts at 0.6 rather than the 1 set in StartGamePlayHamonAnimSequence.
    /// </summary>
    public float GetTransparencyFloat(Material mat)
    {
        mat.SetFloat(TRANSPARENCY, gamePlayfirstTransparency);
        return mat.GetFloat(TRANSPARENCY);
    }

    /// <summary>
    /// Also used as a getter: it resets the timer to 0.45 before returning it, so each timer tween
    /// starts from that value.
    /// </summary>
    public float GetTimerFloat(Material mat)
    {
        mat.SetFloat(TIMER, firstGamePlayTimerNum);
        return mat.GetFloat(TIMER);
    }


    public void EndGamePlayHamonAnimSequence()
    {
        // Killing the sequence leaves both polygons active, holding whatever values they had
        // reached.
        gamePlayHamonAnimSequence.Kill();
    }


    public void FadeOutGamePlayHamonPolygon()
    {
        // Each polygon fades to transparency 0 over 0.2 and is only deactivated once its own tween
        // completes.
        DOTween.To(() => gamePlayHamonMaterial2.GetFloat(TRANSPARENCY), t => gamePlayHamonMaterial2.SetFloat(TRANSPARENCY, t), targetTransparency, 0.2f)
                .OnComplete(() => gamePlayHamonPolygon2.SetActive(false));
        DOTween.To(() => gamePlayHamonMaterial.GetFloat(TRANSPARENCY), t => gamePlayHamonMaterial.SetFloat(TRANSPARENCY, t), targetTransparency, 0.2f)
                .OnComplete(() => gamePlayHamonPolygon.SetActive(false));
    }

}
