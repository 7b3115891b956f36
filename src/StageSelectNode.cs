/*
 * Component holding Inspector-assigned references to one stage-select entry's label, images,
 * buttons and IAP ID; it has no behavior of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class StageSelectNode : MonoBehaviour
{
    public TextMeshProUGUI levelText;
    public Image ribbon;
    public Image flame;
    public GameObject purchaseButton;
    public GameObject playButton;
    public UNITY_IAP_ID iapID;
    public GameObject rewardButton;

}
