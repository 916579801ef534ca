/*
 * Carousel open and close only write a log line, while opening a promotion game logs its title and
 * order, passes its URL to Application.OpenURL and calls onClosed straight away.
 */
using UnityEngine;

namespace AlleTro
{
    public static class CrossPromotionsExternal
    {
        public static void OpenCarousel()
        {
            Debug.Log("Carousel opened");
        }

        public static void CloseCarousel()
        {
            Debug.Log("Carousel closed");
        }

        public static void OpenCarouselPromotionGame(string title, int order, string url, System.Action onClosed)
        {
            Debug.Log("Opening promotion game " + title + " (order " + order + ")");
            Application.OpenURL(url);
            onClosed();
        }
    }
}
