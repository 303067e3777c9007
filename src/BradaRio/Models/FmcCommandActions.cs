/*
 * Three action codes, Found 0, Done 1 and Undo 2; the enum holds no behaviour of its own.
 */
using System.Reactive;
using Akavache;

using PCLDebug = System.Diagnostics.Debug;
using System.Reactive.Linq;
using BradaRio.Services;
using Newtonsoft.Json;
using BradaRio.Infrastructure;
using BradaRio.Enums;
using System.Runtime.CompilerServices;

namespace BradaRio.Models
{
	public enum FmcCommandActions
	{
		Found = 0x00,
		Done = 0x01,
		Undo = 0x02
	}
}
