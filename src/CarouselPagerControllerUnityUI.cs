/*
 * Lays out one page dot per carousel page in a row centred on zero by cloning a template image at
 * even spacing, and sizes a background panel to fit the row. Initialize must run before
 * SetSelectedPage, which colours only the chosen index as enabled and all others as disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CarouselPagerControllerUnityUI : MonoBehaviour
{
    public RectTransform backgroundPanel;
    public RectTransform initItem;
    public Color enabledSpriteColor;
    public Color disabledSpriteColor;
    public float distanteBetweenItems;
    public float panelMargin;

    private List<Image> pageItems;
    public void Initialize(int pageCount)
    {
        pageItems = new List<Image>();

        // Centres the row: 3 pages at spacing 20 give an offset of -20 and dots at -20, 0 and 20,
        // while 4 pages give -30, -10, 10 and 30.
        float initOffset = -(pageCount / 2f - 0.5f) * distanteBetweenItems;

        initItem.anchoredPosition = Vector2.right *  initOffset;
        pageItems.Add(initItem.GetComponent<Image>());

        pageItems[0].color = enabledSpriteColor;
        for (int i = 1; i <= pageCount - 1; i++)
        {
            RectTransform newItem = GameObject.Instantiate<RectTransform>(initItem);
            newItem.name = initItem.name;
            newItem.SetParent(initItem.parent);
            newItem.localScale = Vector3.one;
            newItem.sizeDelta = initItem.sizeDelta;

            newItem.anchoredPosition = Vector2.right * (initOffset + distanteBetweenItems * i);

            pageItems.Add(newItem.GetComponent<Image>());
            pageItems[i].color = disabledSpriteColor;
        }

        // The width spans the first to the last dot plus a margin on each side, so 3 pages at
        // spacing 20 and margin 5 give 40 + 10 = 50.
        backgroundPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (pageCount - 1) * distanteBetweenItems + 2 * panelMargin);

    }

    public void SetSelectedPage(int selectedPage)
    {
        for (int i = 0; i < pageItems.Count; i++)
        {
            pageItems[i].color = i == selectedPage ? enabledSpriteColor : disabledSpriteColor;
        }
    }
}
