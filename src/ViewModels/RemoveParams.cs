/*
 * Carries a remove operation's settings and results: type, move and scan paths, size and count
 * totals, error and cancel flags, and a stack of processed objects.
 */
namespace DD.ViewModels;
using DDCore;
using DD.classes.Cleanup;
using System.Collections.Generic;

public class RemoveParams
{
	public RmType RemoveType { get; set; }
	public string MovePath { get; set; }
	public ulong Size { get; set; }
	public ulong Count { get; set; }
	public string ScanPath { get; set; }
	public bool HasErrors { get; set; }
	public bool IsCanceled { get; set; }

	public Stack<AbstractFSObject> ProcessedFiles { get; set; }
}
