namespace GalsaNia.Scripts.Tools
{
	public interface IDBInfo
	{
		string identifier { get; set; } // class name that identifies the object
		/// <summary>
		/// Cell position as three integer coordinates: x, y and z.
		/// </summary>
		int cell_x {get;set;}
		int cell_y {get;set;}
		int cell_z {get;set;}
	}
}
