namespace JALVEDOR.ZenriTia.Context
{
	using UnityEngine;
	
	using JALVEDOR.GameContext;
	
    /// <summary>
    /// Base ZenriTia game context.  All game specific game context should derived from this class.
    /// </summary>
	public class ZenriTiaContext : BasicContext
    {
        #region Constructor

        public ZenriTiaContext()
        {
        }

        #endregion

		#region Properties

		/// <summary>
		/// The parent object of all the objects created by this game context.
		/// </summary>
		public GameObject ParentObject
		{
			get;
			protected set;
		}

		#endregion

		#region Game related

        protected void OnLoaded()
        {
        }

        /// <summary>
        /// Removes the light maps added by this game context before finishing.
        /// </summary>
		protected override void OnFinish()
		{
			RemoveNewLightMaps();
			base.OnFinish();
		}

		/// <summary>
		/// Removes the light map that was added from this game context.
		/// </summary>
		protected virtual void RemoveNewLightMaps()
		{
			RemoveLastLightmap();
		}
		
		/// <summary>
		/// Removes the last light map.
		/// </summary>
		private void RemoveLastLightmap()
		{	
			// Assumes this context added exactly one lightmap, at the end of the array; the last
			// entry is dropped. For example, 3 maps become the first 2.
			if( LightmapSettings.lightmaps.Length > 0 )
			{
				int mapCount = LightmapSettings.lightmaps.Length - 1;
				
				LightmapData[] maps = new LightmapData[ mapCount ];
				
				for( int i = 0; i < maps.Length; ++i )
				{
					maps[ i ] = LightmapSettings.lightmaps[ i ];
				}
				
				LightmapSettings.lightmaps = maps;
			}
		}
		#endregion
	}
}
