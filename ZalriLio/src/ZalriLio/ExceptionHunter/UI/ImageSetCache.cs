/*
 * Composites a sequence of images into one bitmap by drawing them in order on top of each other,
 * keeping a single cached composite per distinct ordered set of image instances. GetCombinedImage
 * wraps the input in an ImageSet key and looks for an equal key in a hash dictionary, storing the
 * new key on a miss. It then asks the stored set for its bitmap, which is built on first request
 * and kept. Sets compare by image reference and order. On process exit or domain unload every
 * cached bitmap is disposed and the dictionary cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using C5;

namespace ZalriLio.ExceptionHunter.UI
{
    /// <summary>
    /// Registry of unique images.  Prevents any single image combination from being instantiated more than once.
    /// </summary>
    internal sealed class ImageSetCache : IDisposable
    {
        /// <summary>
        /// Created eagerly with the type; its constructor hooks the AppDomain shutdown events, so
        /// cleanup is registered before first use.
        /// </summary>
        private static readonly ImageSetCache _singleton = new ImageSetCache();
        internal static ImageSetCache GetInstance()
        {
            return _singleton;
        }

        /// <summary>
        /// Each key maps to itself, so a lookup hands back the stored instance and its
        /// already-built bitmap rather than the fresh key.
        /// </summary>
        private readonly C5.IDictionary<ImageSet, ImageSet> _dictionary = new HashDictionary<ImageSet, ImageSet>();

        private ImageSetCache()
        {
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(currentDomain_ProcessExitOrDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(currentDomain_ProcessExitOrDomainUnload);
        }

        /// <summary>
        /// Null images are skipped, and an input with no non-null images throws ArgumentException.
        /// Example: passing [a, b] twice returns the same bitmap both times, while [b, a] yields a
        /// separate one. The returned bitmap stays owned by the cache and is disposed with it.
        /// </summary>
        public Image GetCombinedImage(IEnumerable<Image> images)
        {
            ImageSet imageSet = new ImageSet(images);
            ImageSet found;
            if (!_dictionary.Find(imageSet, out found))
            {
                found = imageSet;
                _dictionary[imageSet] = found;
            }
            return found.BuildCombinedImage();
        }

        private class ImageSet : IDisposable
        {
            private readonly C5.IList<Image> _list;
            private Image _image;

            /// <summary>
            /// The result of GetHashCode() is cached here.
            /// </summary>
            private int? _hashcode;

            internal ImageSet(IEnumerable<Image> images)
            {
                // The non-null images are copied into this list, so later changes to the caller's
                // sequence do not alter the key.
                _list = new ArrayList<Image>();
                foreach (Image img in images)
                {
                    if (img != null)
                    {
                        _list.Add(img);
                    }
                }
                if (_list.Count == 0)
                {
                    throw new ArgumentException("Cannot create new image set with empty IEnumerable< Image >.", "images");
                }
            }

            public Image BuildCombinedImage()
            {
                if (_image == null)
                {
                    // The canvas takes the first image's size in 32bpp premultiplied ARGB. Each
                    // image is drawn at its own size from the top-left, so anything larger than
                    // the first image is clipped.
                    Image image = new Bitmap(_list[0].Width, _list[0].Height, PixelFormat.Format32bppPArgb);
                    Graphics g = null;
                    try
                    {
                        g = Graphics.FromImage(image);
                        foreach (Image img in _list)
                        {
                            g.DrawImage(img, 0, 0, img.Width, img.Height);
                        }
                        // Setting g to null after disposing it keeps the finally block from
                        // disposing it a second time.
                        g.Dispose();
                        g = null;
                    }
                    finally
                    {
                        // dispose of g if an exception occurred before it was
                        // disposed of explicitly above
                        try
                        {
                            // If the cleanup Dispose fails, the critical runtime exceptions are
                            // rethrown. Others are swallowed, so an exception already propagating
                            // from the drawing is not replaced.
                            if (g != null)
                            {
                                g.Dispose();
                            }
                        }
                        catch (OutOfMemoryException)
                        {
                            throw;
                        }
                        catch (StackOverflowException)
                        {
                            throw;
                        }
                        catch (ExecutionEngineException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // suppress the exception
                        }
                    }
                    // The bitmap is cached only when drawing finished, so a failed build is
                    // retried on the next call.
                    _image = image;
                }
                return _image;
            }

            /// <summary>
            /// Image does not overload !=, so this compares references. Two sets are equal only
            /// when they hold the same instances in the same order.
            /// </summary>
            public bool IsSameSet(ImageSet other)
            {
                if (other == null || _list.Count != other._list.Count)
                {
                    return false;
                }
                for (int i = 0, count = _list.Count; i < count; i++)
                {
                    if (_list[i] != other._list[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                return IsSameSet(obj as ImageSet);
            }

            /// <summary>
            /// XOR ignores order, so [a, b] and [b, a] share a hash and IsSameSet separates them.
            /// The hash is cached, which holds because the list never changes after construction.
            /// </summary>
            public override int GetHashCode()
            {
                if (!_hashcode.HasValue)
                {
                    int result = 0;
                    foreach (Image img in _list)
                    {
                        result ^= img.GetHashCode();
                    }
                    _hashcode = result;
                }
                return _hashcode.Value;
            }

            /// <summary>
            /// Only the composite bitmap is disposed; the source images are left alone.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (disposing && _image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
            }
            #endregion
        }

        #region IDisposable Members

        /// <summary>
        /// Implement IDisposable to free the resource when the AppDomain is terminating.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Disposes every cached composite and empties the dictionary, so a later
            // GetCombinedImage rebuilds from scratch.
            if (disposing && _dictionary.Count > 0)
            {
                foreach (ImageSet imageSet in _dictionary.Values)
                {
                    imageSet.Dispose();
                }
                _dictionary.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void currentDomain_ProcessExitOrDomainUnload(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion

    }
}
