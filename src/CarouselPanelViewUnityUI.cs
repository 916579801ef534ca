/*
 * Holds the UI references and promotion data for one carousel panel, and forwards its download
 * action to the main controller unless that controller reports a drag in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarouselPanelViewUnityUI : MonoBehaviour
{
    public CarouselPromotionsViewController mainController;

    public RawImage image;
    public RawImage icon;
    public Button downloadButton;
    public Text downloadText;

    [System.NonSerialized]
    public int order;
    [System.NonSerialized]
    public string url;
    [System.NonSerialized]
    public string title;

    public void DownloadGame()
    {
        if (!mainController.isDragging)
        {
            mainController.ShowPromotionGame(title, order, url);
        }
    }
}
