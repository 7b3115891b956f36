/*
 * Shows this GameObject only when the SDK channel name equals "1007", wiring its Button to the
 * SDK's OpenMoreGame; on any other channel it hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (SdkSystem.Instance.getChannelName() == "1007")
        {
            gameObject.SetActive(true);
            Button button = this.gameObject.GetComponent<Button>();
            button.onClick.AddListener(SdkSystem.Instance.OpenMoreGame);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
