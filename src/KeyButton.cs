/*
 * Makes a UI element draggable. It eases toward the pointer while dragged and back to its resting
 * spot on release. Update moves the element every frame toward _targetPosition, which only the
 * drag callbacks change, so the callbacks set the goal and Update does the motion. Other code
 * reads the binding path and icon to match buttons against bindings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private string _bindingPath;
    [SerializeField] private Sprite _bindingIcon;
    
    private RectTransform _rectTransform;
    private RectTransform _parentRectTransform;

    /// <summary>
    /// This is the anchored position captured when a drag begins, and the button glides back to it
    /// on release.
    /// </summary>
    private Vector2 _startPosition;
    
    private Image _targetImage;
    
    private Vector2 _targetPosition;
    
    [HideInInspector]
    public Sprite BindingIcon => _bindingIcon;
    
    [HideInInspector]
    public string BindingPath => _bindingPath;
    
    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _parentRectTransform = _rectTransform.parent as RectTransform;
        _targetImage = GetComponent<Image>();
    }

    private void Start()
    {
        // Starting the goal at the current position keeps Update from moving the button before any
        // drag.
        _targetPosition = _rectTransform.anchoredPosition;
    }

    [HideInInspector]
    public void AutoSetIcon()
    {
        if (_bindingIcon == null)
        {
            // When no icon is assigned, it falls back to the sprite already on this element's
            // Image.
            _bindingIcon = GetComponent<Image>().sprite;
        }
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        _startPosition = _rectTransform.anchoredPosition;
        // Turning off raycasts on its own image lets pointer events reach the objects beneath the
        // dragged button.
        _targetImage.raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The screen point is converted into the parent rectangle's local space. If the conversion
        // fails, the previous goal is kept.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRectTransform, eventData.position, eventData.pressEventCamera, out Vector2 position))
        {
            _targetPosition = position;
        }
    }

    private void Update()
    {
        Vector2 buttonPos = _rectTransform.anchoredPosition;
        float dist = Vector2.Distance(buttonPos, _targetPosition);

        // Speed is (15 + dist) * 25 per second, so at 100 units away the button moves 2875 units
        // per second.
        _rectTransform.anchoredPosition = Vector2.MoveTowards(buttonPos, _targetPosition, Time.deltaTime * (15 + dist) * 25);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _targetPosition = _startPosition;
        _targetImage.raycastTarget = true;
    }
}
