using SolroTix;
using UnityEngine;

public class DummyToMain : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // LoadScene finishes on the next frame, so the banner request below still runs in this
        // scene.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
        //新規のeasy mobile sdkで初期化されないかもしれないからdummytomainでやることにした
		SdkSystem.Instance.ShowBanner("1");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
