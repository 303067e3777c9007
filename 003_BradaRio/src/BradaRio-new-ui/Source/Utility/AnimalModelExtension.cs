using BradaRio.Models;
using BradaRio.Services;
using System.Runtime.CompilerServices;
using BradaRio.Core.Data;

namespace BradaRio.Utilities
{
	public static class AnimalModelExtension
	{
	}
}
