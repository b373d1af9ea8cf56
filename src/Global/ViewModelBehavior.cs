using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using UnityEngine;

/// <summary>
/// Base of the game's views. On Awake it takes its services (<see cref="registerServices"/>: the locator and the
/// message bus) and calls <see cref="OnAwake"/>; each time it is enabled it is initialized (<see cref="Init"/>), and
/// on Start (on a later enabling, the next frame) <see cref="LateInit"/> follows (a cached window shown again with a
/// new window action takes it there); each time it is disabled it is de-initialized (<see cref="DeInit"/>:
/// the timer stops), and the subscriptions registered with <see cref="AddSubscribtionForCleanup"/> are dropped (they
/// last while it is enabled: a view's own call of DeInit leaves them); when destroyed, <see cref="Dipose"/>.
/// <see cref="StartTimer"/> calls <see cref="OnTimerTick"/> at once and then every interval while the view is enabled.
/// </summary>
public abstract class ViewModelBehavior : MonoBehaviour
{
    protected IServiceLocator _serviceLocator;

    protected IMessageBus _bus;

    private readonly List<MessageSubscriptionToken> _cleanupTokens = new List<MessageSubscriptionToken>();

    private Coroutine _timer;

    private bool _started;

    private void Awake()
    {
        registerServices();
        OnAwake();
    }

    private void OnEnable()
    {
        Init();
        if (_started && isActiveAndEnabled)
        {
            StartCoroutine(LateInitNextFrame());
        }
    }

    private void Start()
    {
        _started = true;
        LateInit();
    }

    private IEnumerator LateInitNextFrame()
    {
        yield return null;
        LateInit();
    }

    private void OnDisable()
    {
        DeInit();
        foreach (MessageSubscriptionToken token in _cleanupTokens)
        {
            _bus.Unsubscribe(token);
        }
        _cleanupTokens.Clear();
    }

    private void OnDestroy()
    {
        Dipose();
    }

    protected virtual void registerServices()
    {
        _serviceLocator = ServiceLocator.Instance;
        _bus = _serviceLocator.GetService<IMessageBus>();
    }

    public virtual void OnAwake()
    {
    }

    protected virtual void Init()
    {
    }

    protected virtual void LateInit()
    {
    }

    protected virtual void DeInit()
    {
        StopTimer();
    }

    protected virtual void Dipose()
    {
    }

    /// <summary>
    /// Keeps a subscription to be dropped when the view is disabled.
    /// </summary>
    protected void AddSubscribtionForCleanup(MessageSubscriptionToken token)
    {
        if (token != null)
        {
            _cleanupTokens.Add(token);
        }
    }

    protected void StartTimer(float interval = 1f)
    {
        StopTimer();
        _timer = StartCoroutine(RunTimer(interval));
    }

    protected void StopTimer()
    {
        if (_timer != null)
        {
            StopCoroutine(_timer);
            _timer = null;
        }
    }

    protected virtual void OnTimerTick()
    {
    }

    private IEnumerator RunTimer(float interval)
    {
        while (true)
        {
            OnTimerTick();
            yield return new WaitForSeconds(interval);
        }
    }
}
