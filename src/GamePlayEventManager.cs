using UnityEngine;

/// <summary>
/// ゲームプレイ周りのイベント管理クラス
/// </summary>
public class GamePlayEventManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
