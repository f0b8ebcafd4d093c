/*
 * Marker attribute for classes; it carries no data.
 */
using System;

namespace JALVEDOR.NC
{
	[AttributeUsage(AttributeTargets.Class)]
	public class NotificationKeyContainerAttribute : Attribute
	{
		public NotificationKeyContainerAttribute ()
		{
		}
	}
}
