using System;
using GeneXus.Programs;

// Does the page runtime's part for this page: creates it, has it declare its server events and
// prints each event with its metadata.
class Program
{
	static void Main()
	{
		var page = new resulevalext();
		page.InitializeDynEvents();
		foreach (var ev in page.EventMetadata)
			Console.WriteLine(ev.Key + " " + ev.Value);
	}
}
