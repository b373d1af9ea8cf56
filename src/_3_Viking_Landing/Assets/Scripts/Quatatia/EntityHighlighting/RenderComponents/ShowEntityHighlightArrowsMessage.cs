/*
 * Message listing entities in three groups, drawn by EntityHighlightRenderComponent with its
 * normal, yellow and red arrow prefabs, plus a screen offset and a moving flag. The offset
 * constructor chains to the first one and then sets Offset; the first leaves Offset at
 * Vector3.zero. The sender-only constructor uses empty arrays and leaves MovingEntities false, so
 * a handler receiving it clears every arrow without drawing new ones.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using UnityEngine;

public class ShowEntityHighlightArrowsMessage : IMessage
{
    private readonly object _sender;
    private readonly IEnumerable<GameEntity> _goodEntities;
    private readonly IEnumerable<GameEntity> _medEntities;
    private readonly IEnumerable<GameEntity> _badEntities;

    /// <summary>
    /// Groups may be null; the render component skips a null group instead of failing.
    /// </summary>
    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> goodEntities, IEnumerable<GameEntity> medEntities, IEnumerable<GameEntity> badEntities, bool movingEntities = false)
    {
        _sender = sender;
        _goodEntities = goodEntities;
        _medEntities = medEntities;
        _badEntities = badEntities;
        MovingEntities = movingEntities;
    }

    public ShowEntityHighlightArrowsMessage(object sender, IEnumerable<GameEntity> goodEntities, IEnumerable<GameEntity> medEntities, IEnumerable<GameEntity> badEntities, Vector3 offset, bool movingEntities = false) : this(sender, goodEntities, medEntities, badEntities, movingEntities)
    {
        Offset = offset;
    }

    public ShowEntityHighlightArrowsMessage(object sender)
    {
        _sender = sender;
        _goodEntities = new GameEntity[0];
        _medEntities = new GameEntity[0];
        _badEntities = new GameEntity[0];
    }

    public Vector3 Offset { get; set; }
    
    public bool MovingEntities { get; set; }

    public object Sender
    {
        get
        {
            return _sender;
        }
    }
    public IEnumerable<GameEntity> GoodEntities
    {
        get
        {
            return _goodEntities;
        }
    }
    public IEnumerable<GameEntity> MedEntities
    {
        get
        {
            return _medEntities;
        }
    }
    public IEnumerable<GameEntity> BadEntities
    {
        get
        {
            return _badEntities;
        }
    }
}
