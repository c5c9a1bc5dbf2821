// Stand-in for the page runtime, which no registry serves. It holds only what the page uses:
// the base class GXDataArea, which keeps each server event's metadata as the page declares it.
using System.Collections.Generic;

namespace GeneXus.Application
{
}

namespace GeneXus.Http
{
	public class GXDataArea
	{
		// Each event's metadata text, its parts joined in the order the page declared them.
		public IDictionary<string, string> EventMetadata { get; } = new Dictionary<string, string>();

		public virtual void InitializeDynEvents()
		{
		}

		public void setEventMetadata(string eventName, string metadata)
		{
			EventMetadata.TryGetValue(eventName, out string declared);
			EventMetadata[eventName] = declared + metadata;
		}
	}
}
