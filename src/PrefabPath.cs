/*
 * Folder prefixes for Resources.Load; UI_LogText resolves to "Prefab/UI/LogText", used by
 * UIManager.Log.
 */
using UnityEngine;

public class PrefabPath : MonoBehaviour
{
    public const string UI_Pach = "Prefab/UI/";
    public const string Model_Pach = "Prefab/Model/";
    public const string Effect_Pach = "Prefab/Effect/";
    public const string UI_LogText = UI_Pach + "LogText";
}
