/*
 * Awake publishes the instance; Play puts Clips[index] on this object's AudioSource and plays it
 * after the given delay.
 */
using UnityEngine;

/// <summary>
/// 音效管理: 0 点击/失败, 1 购买, 5 奖励
/// </summary>
public class AudioManage : MonoBehaviour
{
    public static AudioManage Instance;
    public AudioClip[] Clips;//音效

    void Awake()
    {
        Instance = this;
    }

    public void Play(int index, float delay = 0)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = Clips[index];
        source.PlayDelayed(delay);
    }
}
