/*
 * Maps a type to one service instance. AddService keys by the compile-time type T and throws on a
 * duplicate, and GetService returns null for a type that was not registered.
 */
using System;
using System.Collections.Generic;

namespace ZennetorWin
{
	public class ServiceContainer : IServiceProvider
	{
		private Dictionary<Type, Object> services = new Dictionary<Type, Object>();

		public void AddService<T>(T service)
		{
			services.Add(typeof(T), service);
		}

		public Object GetService(Type serviceType)
		{
			Object service;
			services.TryGetValue(serviceType, out service);
			return service;
		}
	}
}
