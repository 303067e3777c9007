/*
 * An empty static class that declares no extension methods.
 */
using BradaRio.Models;
using BradaRio.Services;
using System.Runtime.CompilerServices;

namespace BradaRio.Utilities
{
	public static class AnimalModelExtension
	{
	}
}
