/*
 * Handles drops onto grid cells, the runway area and a delete target, and plays an animation when
 * an "icon" collider enters this trigger. A drop is accepted only when the dragged object has a
 * DragMe whose DragResultsn is still Cancel and whose RunningPlane is null. The GameObject's name
 * then picks the action. A "Grid" cell takes the item if empty, swaps the two-way link between
 * item and cell, and rewrites the item's saved PlayerPrefs entry. "DragRunPlane" asks the item to
 * enter the runway. "Appman" marks the item for deletion.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class DragRunWith : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The DragMe now sitting on this cell. Non-null means the cell is occupied. It is cleared when
    /// that item is dropped onto another cell.
    /// </summary>
    public DragMe OtherDrop;
    private Sprite[] spritesArray;
    public void OnDrop(PointerEventData data)
    {
        // Null when nothing is being dragged or the dragged object has no DragMe component.
        DragMe drag = GetDropDragMe(data);

        // 所需的拖拽物体错误
        if (drag == null || drag.DragResultsn != DragResults.Cancel || drag.RunningPlane != null) //拖拽失败
            return;
        // Matches on the exact object name; any other name ignores the drop.
        switch (transform.name)
        {
            case "Grid":
                if (OtherDrop != null)//站位被占
                    return;
                // 把拖动物体移到该格子上
                drag.transform.position = new Vector3(transform.position.x, transform.position.y + 0.04f, transform.position.z);
                // Frees the item's previous cell before linking it here, so that cell can accept a
                // new drop.
                drag.DragRunWiths.OtherDrop = null;
                drag.DragRunWiths = this;
                OtherDrop = drag;
                // 保存状态
                string[] strs = PlayerPrefs.GetString(GameManage.Instance.RunPanelDic[drag.gameObject]).Split('_');
                string str = strs[0] + "_" + GameManage.Instance.GetGridId(this).ToString() + "_0";
                PlayerPrefs.SetString(GameManage.Instance.RunPanelDic[drag.gameObject], str);
                break;
            case "DragRunPlane":
                // EnterRunway returning false means no free runway slot, so the result is forced
                // back to Cancel.
                if(!drag.EnterRunway())
                {
                    drag.DragResultsn = DragResults.Cancel;
                    UIManager.Instance.Log("跑道上没有空位");
                }
                break;
            case "Appman":
                drag.DragResultsn = DragResults.Delete;
                break;
        }

    }

    public void OnPointerEnter(PointerEventData data)
    {

    }

    public void OnPointerExit(PointerEventData data)
    {

    }


    private Sprite GetDropSprite(PointerEventData data)
    {
        GameObject originalObj = data.pointerDrag;
        if (originalObj == null)
            return null;
        DragMe dragMe = originalObj.GetComponent<DragMe>();
        if (dragMe == null)
            return null;
        Image image = originalObj.GetComponent<Image>();
        if (image == null)
            return null;
        return image.sprite;
    }
    private DragMe GetDropDragMe(PointerEventData data)
    {
        GameObject originalObj = data.pointerDrag;
        if (originalObj == null)
            return null;
        DragMe dragMe = originalObj.GetComponent<DragMe>();
        if (dragMe == null)
            return null;
        return dragMe;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "icon")
        {
            GameManage.Instance.Appman.GetComponent<Animator>().Play("Appman");
        }
    }

}
