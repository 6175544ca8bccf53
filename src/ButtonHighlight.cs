/*
 * Grows a UI element while the pointer is over it and shrinks it back afterwards. It keeps an
 * optional Animator's "Active" flag in step with the hover state and plays highlight and click
 * sounds through the shared sound controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private Animator _animator;
    private bool _hasAnimator;

    private const float HIGHLIGHT_SCALE = 1.1f;
    private const float SCALE_SPEED = 3;

    private bool _isHighlighted;

    private void Start()
    {
        _hasAnimator = TryGetComponent(out _animator);
    }

    private void Update()
    {
        // Scale moves 3 per second of unscaled time toward 1.1 while highlighted and toward 1
        // otherwise, so it still animates while game time is paused. From 1, it reaches 1.1 in
        // about 0.033 s.
        float scale = Mathf.Clamp(
            transform.localScale.x + Time.unscaledDeltaTime * SCALE_SPEED * (_isHighlighted ? 1 : -1),
            1,
            HIGHLIGHT_SCALE
        );

        transform.localScale = Vector3.one * scale;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_hasAnimator)
            _animator.SetBool("Active", true);

        _isHighlighted = true;
        SoundsController.Instance.PlaySound(Sound.ButtonHighlight, true, 0.9f, 1.1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_hasAnimator)
            _animator.SetBool("Active", false);

        _isHighlighted = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundsController.Instance.PlaySound(Sound.ButtonClick, true, 0.9f, 1.1f);
    }

    /// <summary>
    /// Clearing the flag means a button hidden while hovered won't come back highlighted. Update
    /// doesn't run while the button is disabled, so the scale only shrinks once it is re-enabled.
    /// </summary>
    private void OnDisable()
    {
        _isHighlighted = false;

        if (_hasAnimator)
            _animator.SetBool("Active", false);
    }
}
