/*
 * A drop target for key buttons. Dropping a KeyButton copies its path and icon into the slot,
 * binds the slot's action to that path through InputHandler, then raises OnBindingApplied. Drops
 * carrying no KeyButton are ignored.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BindingSlot : MonoBehaviour, IDropHandler
{
    [SerializeField] private Binding _action;

    [HideInInspector] public UnityEvent OnBindingApplied;

    public Binding Action => _action;

    public string BindingPath { get; private set; }

    public void SetBinding(KeyButton keyButton)
    {
        BindingPath = keyButton.BindingPath;
        GetComponent<Image>().sprite = keyButton.BindingIcon;

        InputHandler.Instance.Bind(_action, BindingPath);
        OnBindingApplied?.Invoke();
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag != null && eventData.pointerDrag.TryGetComponent(out KeyButton keyButton))
        {
            SetBinding(keyButton);
        }
    }
}
