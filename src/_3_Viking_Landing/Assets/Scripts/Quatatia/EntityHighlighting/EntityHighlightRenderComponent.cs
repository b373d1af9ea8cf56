/*
 * Creates highlight arrows over entities when a ShowEntityHighlightArrowsMessage arrives,
 * replacing every arrow from the previous message, and animates a shared vertical bounce that each
 * arrow reads through YOffset. Good entities use ArrowPrefab whenever it is set; medium and bad
 * entities also need their Show flag. LateUpdate repositions each arrow after Update has advanced
 * the bounce for that frame.
 */
using GalsaNia.Core.Game.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;

public class EntityHighlightRenderComponent : MonoBehaviour
{
    public GameObject ArrowPrefab;
    public GameObject YellowArrowPrefab;
    public GameObject RedArrowPrefab;

    public Camera GameCam;
    public Camera UICam;
    public RectTransform UIRoot;

    public bool ShowRedArrows = true;
    public bool ShowYellowArrows = true;

    private const float YStartVelocity = -90;
    private const float YStartOffset = 0;
    private const float YAceleration = 180;

    private float _yOffset;
    private float _yVelocity = YStartVelocity;
    private MessageSubscriptionToken _showToken;

    List<EntityHighlightArrow> _visibleArrows = new List<EntityHighlightArrow>();

    public void Awake()
    {
        _showToken = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ShowEntityHighlightArrowsMessage>(OnShowMessage);
    }

    private void OnDestroy()
    {
        ServiceLocator.Instance.GetService<IMessageBus>().Unsubscribe(_showToken);
    }

    private void OnShowMessage(ShowEntityHighlightArrowsMessage m)
    {
        // ToArray snapshots the children because detaching them in the loop changes the child
        // list; SetParent(null) detaches each one at once, while Destroy takes effect later in the
        // frame.
        foreach (var child in this.transform.OfType<Transform>().ToArray())
        {
            Destroy(child.gameObject);
            child.SetParent(null);
        }
        _visibleArrows.Clear();

        if (ArrowPrefab != null && m.GoodEntities != null)
        {
            ShowArrow(m.GoodEntities, ArrowPrefab, "hasSpace", m.Offset, m.MovingEntities);
        }
        if (ShowYellowArrows && YellowArrowPrefab != null && m.MedEntities != null)
        {
            ShowArrow(m.MedEntities, YellowArrowPrefab, "hasNoSpace", m.Offset, m.MovingEntities);
        }
        if (ShowRedArrows && RedArrowPrefab != null && m.BadEntities != null)
        {
            ShowArrow(m.BadEntities, RedArrowPrefab, "notPossible", m.Offset, m.MovingEntities);
        }
    }

    private void ShowArrow(IEnumerable<GameEntity> entities, GameObject prefab, string name, Vector3 offset, bool isMovingEntity = false)
    {
        foreach (var entity in entities)
        {
            var go = Instantiate(prefab, transform, false);
            go.name = name;
            var hlc = go.GetComponent<EntityHighlightArrow>();
            hlc.RootCanvasRectTransform = UIRoot;
            hlc.RenderComponent = this;
            // The offset is truncated toward zero, so 12.7 becomes 12 and -3.9 becomes -3.
            hlc.ManualOffsetX = (int)offset.x;
            hlc.ManualOffsetY = (int)offset.y;
            hlc.IsMovingEntity = isMovingEntity;
            hlc.Entity = entity;
            _visibleArrows.Add(hlc);
        }
    }
    
    public float YOffset { get { return _yOffset; } }

    public void Update()
    {
         // Half-step update that averages the velocity over the frame: starting at 0 with velocity
         // -90 and acceleration 180, the offset dips to -22.5 at 0.5 s and returns to 0 at 1 s.
         // Once it turns positive the sign check resets it, giving a one-second bounce.
         _yOffset += _yVelocity * Time.deltaTime / 2;
        _yVelocity += YAceleration * Time.deltaTime;
        _yOffset += _yVelocity * Time.deltaTime / 2;
        if (Math.Sign(_yOffset) == Math.Sign(YAceleration))
        {
            ResetAnimation();
        }
    }

    private void LateUpdate()
    {
        var count = _visibleArrows.Count;
        for(int i = 0; i < count; i++)
        {
            var arrow = _visibleArrows[i];
            arrow.UpdatePosition(false);
        }
    }
    
    private void ResetAnimation()
    {
        _yOffset = YStartOffset;
        _yVelocity = YStartVelocity;
    }
}
