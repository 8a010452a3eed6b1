/*
 * A boat the player drags between grid slots, keeping its level, grid id and runway flag in a
 * PlayerPrefs string found through GameManage.RunPanelDic. OnBeginDrag resets the result to
 * Cancel, and a drop onto a boat of the same level merges the two. Either that drop or EnterRunway
 * may set a new result, which OnEndDrag reads to destroy the boat or snap it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 拖拽的船: stands on a grid slot, merges with a boat of its level, runs from a runway starting point.
/// </summary>
public class DragMe : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    public DragResults DragResultsn;//拖拽结果
    public DragRunWith DragRunWiths;//所在的格子
    public Transform RunningPlane;//跑道起点, 不在跑道上为 null

    public void OnBeginDrag(PointerEventData data)
    {
        DragResultsn = DragResults.Cancel;
    }

    public void OnDrag(PointerEventData data)
    {
        transform.position = data.position;
    }

    //合成: 另一只同等级的船放到这只船上
    public void OnDrop(PointerEventData data)
    {
        DragMe drag = data.pointerDrag.GetComponent<DragMe>();
        // Ignores drops of objects that are not boats, drops onto itself, and drops where either
        // boat is on the runway.
        if (drag == null || drag == this || drag.RunningPlane != null || RunningPlane != null)
            return;
        int leve = GameManage.Instance.GetPanelLeve(gameObject);
        if (GameManage.Instance.GetPanelLeve(drag.gameObject) != leve)
            return;
        // Two level-3 boats leave this one with a record of "4_grid_flag".
        leve++;
        SetRecord(0, leve.ToString());
        GetComponent<Image>().sprite = Resources.Load<Sprite>("RunPlanes/Plane/" + leve);
        // Marks the dragged boat so that its own OnEndDrag, which runs after this drop, removes
        // it.
        drag.DragResultsn = DragResults.Compound;
        GameManage.Instance.PlayerLeve?.Invoke(leve);
        GameManage.Instance.UnlockAirplane(leve);
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (DragResultsn == DragResults.Delete || DragResultsn == DragResults.Compound)
        {
            // Empties the slot and removes the save key and the dictionary entry, so GameManage
            // stops counting the boat for income or levels.
            DragRunWiths.OtherDrop = null;
            PlayerPrefs.DeleteKey(GameManage.Instance.RunPanelDic[gameObject]);
            GameManage.Instance.RunPanelDic.Remove(gameObject);
            Destroy(gameObject);
            return;
        }
        // Back to 0.04 above its slot, the same offset PanelBuyGridOnClick places it at.
        transform.position = DragRunWiths.transform.position + new Vector3(0, 0.04f, 0);
    }

    //放入跑道的下一个起点, 没有空位返回 false
    public bool EnterRunway()
    {
        GameManage gm = GameManage.Instance;
        List<Transform> points = gm.TheStartingPointOfRunwayList;
        // Starting points are filled in order. With only point 0 active, a second boat finds point
        // 1 inactive and is refused.
        if (gm.RunIngPanelNum >= points.Count || !points[gm.RunIngPanelNum].gameObject.activeSelf)
            return false;
        RunningPlane = points[gm.RunIngPanelNum];
        gm.RunIngPanelNum++;
        gm.RunIngPanelNumText.text = gm.RunIngPanelNum + "/" + points.FindAll(p => p.gameObject.activeSelf).Count;
        SetRecord(2, "1");
        DragResultsn = DragResults.Run;
        return true;
    }

    //改写存档 "等级_格子id_是否在跑道" 的一项
    private void SetRecord(int index, string value)
    {
        string key = GameManage.Instance.RunPanelDic[gameObject];
        // The record splits into three parts, "level_gridId_runwayFlag": index 0 is the level and
        // index 2 the runway flag, as in "2_5_0".
        string[] strs = PlayerPrefs.GetString(key).Split('_');
        strs[index] = value;
        PlayerPrefs.SetString(key, string.Join("_", strs));
    }
}
