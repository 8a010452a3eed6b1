/*
 * Tweens the popup's local Y to its anchored Y plus 50 over the given seconds, then destroys it
 * and runs the optional callback.
 */
using UnityEngine;
using DG.Tweening;

public class LogText : MonoBehaviour
{


    public void Log(TweenCallback tc = null, float times = 1.5f)
    {
        Vector3 vector = transform.GetComponent<RectTransform>().anchoredPosition3D;
        transform.GetComponent<RectTransform>().DOLocalMoveY(vector.y + 50, times).OnComplete(delegate ()
        {
            Destroy(this.gameObject);
            if (tc != null)
                tc();
        });
    }

}
