/*
 * Abstract base for the tooltip views that ToolTipManager spawns. It caches the view's
 * RectTransform for positioning and sends hide requests back through the manager. The generic
 * subclass stores the incoming config and passes it on to a typed SetData. GetData then returns
 * that same config to the manager, which compares and notifies its Trigger.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    using UnityEngine;

    public abstract class BaseToolTipView : MonoBehaviour
    {
        public RectTransform RectTransform { get; protected set; }

        private void Awake()
        {
            // Cached before OnAwake runs, so subclass setup and the manager's positioning can
            // already use RectTransform.
            RectTransform = gameObject.GetComponent<RectTransform>();
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        public void HideToolTip()
        {
            ToolTipManager.Instance.HideToolTip(this);
        }

        public abstract void SetData(IToolTipConfig data);

        public abstract IToolTipConfig GetData();
    }

    public abstract class BaseToolTipView<DataType> : BaseToolTipView where DataType : IToolTipConfig
    {
        protected DataType _data;

        public override void SetData(IToolTipConfig data)
        {
            // The cast is explicit, so a config whose type is not DataType throws
            // InvalidCastException here. _data is set before the typed overload runs, so GetData
            // already works inside it.
            _data = (DataType)data;
            SetData((DataType)data);
        }

        public abstract void SetData(DataType data);

        public override IToolTipConfig GetData()
        {
            return _data;
        }
    }
}
