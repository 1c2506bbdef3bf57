/*
 * Keeps one image cache per assembly, created on first request under a static lock. It loads each
 * named manifest resource of that assembly once and returns the same Image on later calls.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;

using C5;
using ZalriLio.Util;

class ResourceImageCache
{
	private static IDictionary<Assembly, ResourceImageCache> sources;

	private Assembly source;
	private IDictionary<string, Image> cache;

	public static ResourceImageCache ForAssembly(Assembly ass)
	{
		lock (staticSyncroot)
		{
			if (sources == null)
			{
				sources = new HashDictionary<Assembly, ResourceImageCache>();
			}

			ResourceImageCache result;
			if (!sources.Find(ass, out result))
			{
				result = new ResourceImageCache(ass);
				sources[ass] = result;
			}
			return result;
		}
	}

	private readonly object syncroot = new object();

	#region Constructor(s)
	protected ResourceImageCache(Assembly source)
	{
		this.source = source;
		this.cache = new HashDictionary<string, Image>();
	}
	#endregion

	#region Indexers & Properties
	public Image GetImage(string name)
	{
		lock (this.syncroot)
		{
			Image image;
			if (!this.cache.Find(name, out image))
			{
				Stream stream = null;
				try
				{
					stream = this.source.GetManifestResourceStream(name);
					// A name with no resource returns null and is not cached, so each later call
					// looks it up again.
					if (stream != null)
					{
						using (Image loaded = System.Drawing.Image.FromStream(stream))
						{
							// Copying into a new Bitmap lets the stream be closed; an Image read
							// by FromStream needs its stream to stay open.
							image = new Bitmap(loaded);
						}
						this.cache[name] = image;
						stream.Close();
						stream = null;
					}
				}
				finally
				{
					if (stream != null)
					{
						try
						{
							stream.Close();
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return image;
		}
	}
	#endregion
	private static readonly object staticSyncroot = new object();
}
