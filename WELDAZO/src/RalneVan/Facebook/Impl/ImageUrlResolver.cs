/*
 * Turns a content id into an image Uri. It looks in the loaded content first. On a miss it
 * requests the whole content list and searches it by Identifier. The callback gets null if the
 * request fails or the id is not in the list, so callers must handle a null Uri.
 */
using System;
using System.Linq;
using RalneVan.RemoteContent;
using WELDAZO.Generic.Extensions;

namespace RalneVan.Facebook.Impl
{
    internal static class ImageUrlResolver
    {
        public static void RequestUrl( string imageId, Action<Uri> oncomplete )
        {
            var content = SdkMain.Content.GetContentById( imageId );
            if( content != null )
            {
                // On a cache hit the callback is dispatched straight away, before RequestUrl
                // returns. On a miss it comes later, when the list request finishes.
                oncomplete.Dispatch(new Uri(content.Url));
            }
            else
            {
                SdkMain.Content.RequestContentList().NotifyWhenFinished( contentTask =>
                {
                    if( contentTask.Success )
                    {
                        // If several entries share the identifier, the first match is used.
                        var model = contentTask.Result.FirstOrDefault( x => x.Identifier == imageId );
                        if( model != null )
                        {
                            oncomplete.Dispatch(new Uri(model.Url));
                            return;
                        }
                    }

                    oncomplete.Dispatch( null );
                } );
            }
        }
    }
}
