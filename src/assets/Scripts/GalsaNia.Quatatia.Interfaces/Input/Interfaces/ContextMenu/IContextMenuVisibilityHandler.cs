namespace GalsaNia.Quatatia.Input.ContextMenu
{
    /// <summary>
    /// Interface to handle the different steps of the context menu lifecycle
    /// </summary>
    public interface IContextMenuVisibilityHandler
    {        
		/// <summary>
		/// PreOpen precedes Opened; Closed ends the lifecycle.
		/// </summary>
		void OnContextMenuPreOpen();


        void OnContextMenuOpened();

        void OnContextMenuClosed();
    }
}
