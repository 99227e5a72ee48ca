/*
 * Owns eight ZPools, in available/active pairs for effect sources, music sources, handles and
 * music handles, and exposes itself through the static Instance. The Get methods take from an
 * available pool. The Put methods move an object between the two pools of a pair by removing it
 * from one and adding it to the other. ZSource and ZMusicSource call these from their Pool and
 * UnPool overrides.
 */
using UnityEngine;

namespace Selnevex
{
	public class ZPoolManager
	{
		public static ZPoolManager Instance;
		internal ZPool _sAvailable;
		internal ZPool _sActive;
		internal ZPool _mAvailable;
		internal ZPool _mActive;
		internal ZPool _hAvailable;
		internal ZPool _hActive;
		internal ZPool _mhAvailable;
		internal ZPool _mhActive;

		ZConfig _config;
		/// <summary>
		/// ZManager.Config must be set before construction; the most recently constructed manager
		/// becomes Instance.
		/// </summary>
		public ZPoolManager()
		{
			_config = ZManager.Config;
			Instance = this;
			EnsurePools();
		}
	
		/// <summary>
		/// Only missing pools are created, so repeat calls keep the existing pools. Available pools
		/// start at the configured minimum and are capped at the maximum. Active pools get no
		/// factory and no limit, so they hold only what is put in them. With the defaults, 24
		/// sources are made up front and at most 60 are ever created.
		/// </summary>
		internal bool EnsurePools()
		{
			if(_sAvailable == null)
				_sAvailable = new ZPool(_config.MinSourcesCount, _config.MaxSourcesCount, ZSource.CreateInstance);
			if(_sActive == null)
				_sActive = new ZPool();

			if(_mAvailable == null)
				_mAvailable = new ZPool(_config.MinMusicSourcesCount, _config.MaxMusicSourcesCount, ZMusicSource.CreateMusicInstance);
			if(_mActive == null)
				_mActive = new ZPool();

			if(_hAvailable == null)
				_hAvailable = new ZPool(_config.MinSourcesCount, _config.MaxSourcesCount + 1, ZHandle.CreateZHandle);
			if(_hActive == null)
				_hActive = new ZPool();

			if(_mhAvailable == null)
				_mhAvailable = new ZPool(_config.MinMusicSourcesCount, _config.MaxMusicSourcesCount, ZMusicHandle.CreateZMusicHandle);
			if(_mhActive == null)
				_mhActive = new ZPool();

			return true;
		}

		// Return null if required pools are full
		internal ZSource GetSource()
		{
			ZSource source = (ZSource)_sAvailable.GetObject();

			if(source == null) return null;
			return source;
		}

		// Return null if required pools are full
		internal ZSource GetMusicSource()
		{
			ZSource source = (ZSource)_mAvailable.GetObject();

			if(source == null) return null;
			return source;
		}

		// Return null if required pools are full
		internal ZHandle GetHandle()
		{
			ZHandle hdl = (ZHandle)_hAvailable.GetObject();

			if(hdl == null) return null;
			return hdl;
		}

		// Return null if required pools are full
		internal ZMusicHandle GetMusicHandle()
		{
			ZMusicHandle hdl = (ZMusicHandle)_mhAvailable.GetObject();

			if(hdl == null) return null;
			return hdl;
		}

		/// <summary>
		/// PutObject returns false only for null, so these return true for any real object,
		/// including one already in the target pool.
		/// </summary>
		internal bool PutSourceAvailable(ZSource source)
		{
			_sActive.RemoveObject(source);
			return _sAvailable.PutObject(source);
		}

		internal bool PutSourceActive(ZSource source)
		{
			_sAvailable.RemoveObject(source);
			return _sActive.PutObject(source);
		}

		internal bool PutHandleAvailable(ZHandle hdl)
		{
			_hActive.RemoveObject(hdl);
			return _hAvailable.PutObject(hdl);
		}

		internal bool PutHandleActive(ZHandle hdl)
		{
			_hAvailable.RemoveObject(hdl);
			return _hActive.PutObject(hdl);
		}
		
		internal bool PutMusicHandleAvailable(ZHandle hdl)
		{
			_mhActive.RemoveObject(hdl);
			return _mhAvailable.PutObject(hdl);
		}

		internal bool PutMusicHandleActive(ZHandle hdl)
		{
			_mhAvailable.RemoveObject(hdl);
			return _mhActive.PutObject(hdl);
		}

		internal bool PutMusicSourceAvailable(ZSource source)
		{
			_mActive.RemoveObject(source);
			return _mAvailable.PutObject(source);
		}

		internal bool PutMusicSourceActive(ZSource source)
		{
			_mAvailable.RemoveObject(source);
			return _mActive.PutObject(source);
		}
	}
}
