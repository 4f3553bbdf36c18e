using System;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data
{
	/// <summary>
	/// Data item support item
	/// </summary>
	public class clsSupportedType
	{
		/// <summary>
		/// Data item type
		/// </summary>
		public readonly Type Type;

		/// <summary>
		/// Create class instance
		/// </summary>
		/// <param name="type">Data item type</param>
		public clsSupportedType(Type type)
		{
			// Used as the concrete class for child elements; it is compared by exact type, so
			// subclasses do not match.
			Type = type;
		}
	}
}
