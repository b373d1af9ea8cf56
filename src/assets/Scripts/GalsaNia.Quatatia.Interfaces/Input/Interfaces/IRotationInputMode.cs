namespace GalsaNia.Quatatia.Input
{
	/// <summary>
	/// Input mode that implements rotation of an item. Usually used as a fallback in case item doesn't implement IRotatableItem by itself.
	/// The original use case was the non-organizable template based items such as decorations (non extendable)
	/// </summary>
	internal interface IRotationInputMode
	{
		/// <summary>
		/// Informs whether the Rotation UI should be shown during PLACEMENT or DRAGGING (Cylinder, eg.) or not ( won't be shown anyways ).
		/// This is useful for factory inputmodes of non-unique entities where we don't want to have a custom rotate button in each element.
		/// </summary>
		/// <value><c>true</c> if show rotate button; otherwise, <c>false</c>.</value>
		bool ShowRotateButton{get;}
		
		/// <summary>
		/// Rotate the specified degree and visualize if the visualize flag is set
		/// </summary>
		/// <param name="degree">Degree.</param>
		/// <param name="visualize">If set to <c>true</c> visualize the new rotation.</param>
		void Rotate(float degree, bool visualize = true);
	}
}
