/*
 * Fills a tutorial item with the current account's name and avatar when the item starts.
 */
using Base.AppService;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Tutorial.View
{
    public class TutorialItemAccount : MonoBehaviour
    {
        void Awake()
        {
        }

        // Start is called before the first frame update
        void Start()
        {
            var profile =Singleton<AccountManager>.Instance.DalmeriaProfileModel;
            string userName = profile.name;
            var avatarId = Singleton<AccountManager>.Instance.GetCurrentUserAvatarId();
            // The path is "UIs/head" followed by the avatar id, so id 3 loads "UIs/head3". If no
            // sprite is found the image keeps its current sprite, but the name is still set.
            Sprite avatarSprite = Resources.Load<Sprite>("UIs/head" + avatarId);
             if (avatarSprite != null)
                transform.Find("customButton/Image").GetComponent<Image>().sprite = avatarSprite;
            transform.Find("customButton/Text").GetComponent<Text>().text = userName;

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
