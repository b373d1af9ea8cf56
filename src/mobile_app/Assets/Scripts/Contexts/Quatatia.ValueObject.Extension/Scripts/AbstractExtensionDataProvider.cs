namespace GalsaNia.Quatatia.ValueObjects.ExtensionData
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	[Serializable]
	public abstract class AbstractExtensionDataProvider<TData> : IExtensionDataProvider where TData : IExtensionData
	{
		/// <summary>
		/// Checked for duplicates by equality, not by type. Two distinct objects of the same type
		/// are both accepted.
		/// </summary>
		private readonly List<IExtensionData> _data = new List<IExtensionData>();

		/// <summary>
		/// Adds the extension data.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <exception cref="Exception">Already has extension data of type</exception>
		public virtual void AddExtensionData(TData data)
		{
			// Contains uses Equals, so only the same (or an equal) instance triggers the
			// exception, even though its message names the type.
			if (!_data.Contains(data))
			{
				_data.Add(data);
			}
			else
			{
				throw new Exception ("already added extension data of type: " + data.GetType());
			}
		}

		/// <summary>
		/// Determines if the  data has extension data of the specified type.
		/// </summary>
		/// <returns><c>true</c> if has extension data of the specified type; otherwise, <c>false</c>.</returns>
		/// <typeparam name="T">a type that is implementing IExtensionData</typeparam>
		public bool HasExtensionData<T>()
		{
			var l = _data.Count;
			for (var i = 0; i < l; i++)
			{
				var extensionData = _data[i];
				if (extensionData is T)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines if the  data has extension data of the specified type.
		/// </summary>
		/// <returns><c>true</c> if has extension data of the specified type; otherwise, <c>false</c>.</returns>
		/// <param name="extensionData">outputs the extension data, if found. default otherwise</param>
		/// <typeparam name="T">a type that is implementing IExtensionData</typeparam>
		public bool HasExtensionData<T>(out T extensionData)
		{
			// Returns the first match in insertion order. When several entries match T, the
			// earliest one wins.
			var l = _data.Count;
			for (var i = 0; i < l; i++)
			{
				var extension = _data[i];
				if (extension is T)
				{
					extensionData = (T) extension;
					return true;
				}
			}

			extensionData = default(T);
			return false;
		}

		/// <summary>
		/// Gets the extension data.
		/// </summary>
		/// <returns>The extension data.</returns>
		/// <typeparam name="T">a type that is implementing IExtensionData</typeparam>
		public  T GetExtensionData<T>()
		{
			// Returns default(T) instead of throwing when nothing matches, which is null for
			// reference types.
			foreach (var extensionData in _data)
			{
				if (extensionData is T)
				{
					return (T) extensionData;
				}
			}

			return default(T);
		}
	}
}
