/*
 * Fades the child Logo image in from fully transparent to opaque over two seconds when woken, then
 * yoyos it back out once.
 */
using DG.Tweening;
using LOGIC;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Logo.View
{
    public class ViewLogo : UIView
    {
        private void Awake()
        {
            Image image = transform.Find("Logo").GetComponent<Image>();
            image.color = new Color(1,1,1,0);
            image.DOColor(new Color(1, 1, 1, 1), 2).SetLoops(2,LoopType.Yoyo);
        }
    }
}
