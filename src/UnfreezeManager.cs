/*
 * Keeps a static reference to the most recently awakened instance and a list of
 * UnfreezeOnCollision children, and switches all their renderers off or on together. The list is
 * filled from the editor context menu, so it changes only when repopulated.
 */
using UnityEngine;

public class UnfreezeManager : MonoBehaviour
{
    public static UnfreezeManager Instance;
    public UnfreezeOnCollision[] UnfreezeRigidbodies;

    private void Awake()
    {
        Instance = this;
    }

    [ContextMenu("PopulateList")]
    public void PopulateList()
    {
        UnfreezeRigidbodies = GetComponentsInChildren<UnfreezeOnCollision>();
    }

    public void HideAllPhysicalObjects()
    {
        foreach (UnfreezeOnCollision Objs in UnfreezeRigidbodies)
        {
            Objs.Hide();
        }
    }

    public void ShowAllPhysicalObjects()
    {
        foreach (UnfreezeOnCollision Objs in UnfreezeRigidbodies)
        {
            Objs.Show();
        }
    }
}
