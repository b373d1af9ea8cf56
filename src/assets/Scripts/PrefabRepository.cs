/*
 * Stores prefabs by key through the Definitions base and announces each addition on the message
 * bus with a ResourceMessage carrying that key.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

public class PrefabRepository : Definitions<string, GameObject>
{
    private IMessageBus _messageBus;

    public PrefabRepository(IMessageBus messageBus) : base()
    {
        _messageBus = messageBus;
    }

    internal void Add(string p, GameObject prefab)
    {
        AddDefinition(p, prefab);
        _messageBus.Publish(new ResourceMessage(this, p));
    }
}
