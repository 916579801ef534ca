/*
 * Base for promotion views. On its first frame it tells the subclass it is initialized, then
 * downloads the promotions JSON from promotionsUrl. It fetches each carousel entry's icon and then
 * its image, one download per yield, and hands the filled Promotions to NotifyLoadedPromotions. If
 * the JSON download fails, it hands over null instead.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AlleTro
{
    public abstract class CrossPromotionsViewController : MonoBehaviour
    {
        public string promotionsUrl;

        protected abstract void NotifyInitialized();
        protected abstract void NotifyLoadedPromotions(Promotions promotions);

        private IEnumerator Start()
        {
            NotifyInitialized();

            WWW request = new WWW(promotionsUrl);
            yield return request;
            if (request.error != null)
            {
                Debug.Log(request.error);
                NotifyLoadedPromotions(null);
                yield break;
            }

            Promotions promotions = JsonUtility.FromJson<Promotions>(request.text);
            foreach (CarouselPromotion promotion in promotions.carousel)
            {
                // A relative iconUrl or imageUrl is resolved against the JSON's own address, so
                // images/a.png resolves to the images folder beside the JSON file. An absolute
                // address is kept as it is.
                WWW icon = new WWW(new Uri(new Uri(promotionsUrl), promotion.iconUrl).AbsoluteUri);
                yield return icon;
                promotion.icon = icon.texture;

                WWW image = new WWW(new Uri(new Uri(promotionsUrl), promotion.imageUrl).AbsoluteUri);
                yield return image;
                promotion.image = image.texture;
            }
            NotifyLoadedPromotions(promotions);
        }
    }
}
