/*
 * Turns ShowScrollingMessageMessage bus messages into ScrollingTextBehavior labels, queued per
 * Cell so each cell spawns at most one label every half second. A message is dropped if its text
 * is already waiting in that cell's queue. Switching to a park that isn't the player's own hides
 * all labels through a CanvasGroup and the text alpha, and labels spawned while hidden start
 * transparent.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Park.Messages;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

public class ScrollingTextManager : MonoBehaviour
{
    private const float PauseTime = 0.5f;
    
    private IMessageBus _messageBus;
    public RectTransform RootCanvasRect;
    public GameObject TextPrefab;

    /// <summary>
    /// Time of the last spawn per cell; an entry stays after its queue is removed.
    /// </summary>
    private Dictionary<Cell, float> _times;
    private Dictionary<Cell, Queue<ShowScrollingMessageMessage>> _queues;
    private bool _hideSpawnedTexts;

    public void Awake()
    {
       _messageBus = ServiceLocator.Instance.GetService<IMessageBus>();

        _messageBus.Subscribe<ShowScrollingMessageMessage>(OnShowScrollingMessage);
        _messageBus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
       _times = new Dictionary<Cell, float>();
       _queues = new Dictionary<Cell, Queue<ShowScrollingMessageMessage>>();
    }

    public void Update()
    {
        float now = Time.time;
        
        if (_queues.Count > 0)
        {
            // Iterates a copy of the keys because empty queues are removed inside the loop.
            foreach (Cell pos in _queues.Keys.ToArray())
            {
                if (_queues[pos].Count == 0)
                {
                    _queues.Remove(pos);
                    continue;
                }
                if (!_times.ContainsKey(pos))
                {
                    // float.MinValue lets the first message of a cell spawn at once.
                    _times[pos] = float.MinValue;
                }

                if (_times[pos] + PauseTime > now)
                {
                    continue;
                }
                // At most one message per cell per frame; three queued messages for one cell
                // appear at the earliest 0, 0.5 and 1 second apart.
                SpawnMessage(_queues[pos].Dequeue());
                _times[pos] = now;
            }
        }
    }


    private void OnParkSwitched(ParkSwitchedMessage m)
    {
        SetAlpha(m.New.IsOwn ? 1 : 0);
        _hideSpawnedTexts = !m.New.IsOwn;
    }

    private void OnShowScrollingMessage(ShowScrollingMessageMessage obj)
    {
        EnqueueMessage(obj);
    }

    private void EnqueueMessage(ShowScrollingMessageMessage message)
    {
        if (!_queues.ContainsKey(message.State.Cell))
        {
            _queues.Add(message.State.Cell, new Queue<ShowScrollingMessageMessage>());
        }

        // The duplicate check covers only messages still queued, so a label already on screen
        // doesn't block the same text.
        if (_queues[message.State.Cell].FirstOrDefault(each => each.State.Text == message.State.Text) == null)
        {
            _queues[message.State.Cell].Enqueue(message);
        }
    }

    private void SpawnMessage(ShowScrollingMessageMessage obj)
    {
        GameObject go = Instantiate(TextPrefab, transform, false);
        // Instantiate runs the label's Awake first, so Init comes after it and before the label's
        // first Update.
        go.GetComponent<ScrollingTextBehavior>().Init(obj, RootCanvasRect);
        if (_hideSpawnedTexts)
        {
            Color color = go.GetComponent<UnityEngine.UI.Text>().color;
            go.GetComponent<UnityEngine.UI.Text>().color = new Color(color.r, color.g, color.b, 0f);
        }
    }

    private void SetAlpha(float alpha)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            // The CanvasGroup is added on first use.
            group = gameObject.AddComponent<CanvasGroup>();
        }
        group.alpha = alpha;
        // Inactive children are skipped by this call.
        var texts = GetComponentsInChildren<UnityEngine.UI.Text>();
        foreach (var text in texts)
        {
            Color color = text.color;
            text.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
