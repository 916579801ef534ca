/*
 * Holds the data read from the promotions JSON: option strings, and carousel entries with title,
 * url, order and two image addresses. Each entry's icon and image textures are filled after
 * download and kept out of serialization. The two generic methods filter carousel by runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlleTro
{
    [Serializable]
    public class Promotions
    {
        public List<string> options;
        public List<CarouselPromotion> carousel;

        public List<T> GetPromotionList<T>()
        {
            return carousel.OfType<T>().ToList();
        }

        public bool IsValidPromotion<T>()
        {
            return carousel.OfType<T>().Any();
        }
    }

    [Serializable]
    public class CarouselPromotion
    {
        public string title;
        public string url;
        public int order;
        public string iconUrl;
        public string imageUrl;

        [NonSerialized]
        public Texture icon;
        [NonSerialized]
        public Texture image;
    }
}
