/*
 * Turns image data from a local file, a byte array or a URL into Unity Texture2D objects, and can
 * wrap them in Sprites. Each Sprite method gets its texture from the matching Texture2D loader,
 * then builds a sprite over the whole texture. The web loaders wait in a loop on the calling
 * thread until the request ends. The auto-extension loader retries with common image extensions
 * when the URL has none. A null result means the input was missing or the request failed.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

public class GetTexture2DorSprite
{
    public static Sprite SpriteFromTexture2D (Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            // The rect spans the full texture and the pivot Vector2.zero is the bottom-left
            // corner, so a 256x128 texture gives a 256x128 sprite anchored there.
            sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public static Sprite SpriteFromFile (string path)
    {
        Sprite sprite = null;
        Texture2D texture = Texture2DFromFile (path);

        if (texture)
        {
            sprite = SpriteFromTexture2D (texture);
        }

        // Only the local reference is dropped; the returned sprite still refers to the texture.
        texture = null;
        return sprite;
    }

    public static Sprite SpriteFromBinary (byte[] binary)
    {
        Sprite sprite = null;
        Texture2D texture = Texture2DFromBinary (binary);

        if (texture)
        {
            sprite = SpriteFromTexture2D (texture);
        }

        texture = null;
        return sprite;
    }

    public static Sprite SpriteFromWebRequest (string url)
    {
        Sprite sprite = null;
        Texture2D texture = null;

        texture = Texture2DFromWebRequest (url);

        if (texture)
        {
            sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public static Sprite SpriteFromWebRequestAutoExtention (string url)
    {
        Sprite sprite = null;
        Texture2D texture = null;

        texture = Texture2DFromWebRequestAutoExtention (url);

        if (texture)
        {
            sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public static Texture2D Texture2DFromFile ( string path )
    {
        Texture2D texture = null;

        if ( File.Exists ( path ) )
        {
            FileStream stream = new FileStream ( path , FileMode.Open , FileAccess.Read );
            BinaryReader reader = new BinaryReader ( stream );

            byte[] data = reader.ReadBytes ((int) reader.BaseStream.Length );

            reader.Close ();
            stream.Dispose ();

            stream = null;

            if ( data != null )
            {
                // The 2x2 size is only a starting value; LoadImage resizes the texture to the
                // decoded image's dimensions.
                texture = new Texture2D ( 2 , 2 , TextureFormat.RGBA32 , false );
                texture.LoadImage ( data );
            }

            data = null;
        }

        return texture;
    }

    public static Texture2D Texture2DFromBinary ( byte[] binary )
    {
        Texture2D texture = null;

        if ( binary != null )
        {
            texture = new Texture2D ( 2 , 2 , TextureFormat.RGBA32 , false );
            texture.LoadImage ( binary );
        }

        return texture;
    }

    public static Texture2D Texture2DFromWebRequestAutoExtention ( string url )
    {
        Texture2D texture = null;
        UnityWebRequest request = UnityWebRequest.Get ( url );

        request.Send ();

        // Spins until the request finishes, or leaves early once an HTTP or network error flag is
        // set.
        while ( !request.isDone )
        {
            if ( request.isHttpError || request.isNetworkError )
            {
                break;
            }
        }

        if ( !request.isHttpError && !request.isNetworkError )
        {
            texture = new Texture2D ( 2 , 2 , TextureFormat.RGBA32 , false );
            // LoadImage returns false for data it cannot decode as an image; the empty texture is
            // destroyed so the result is null, which lets the extension fallback below run.
            if ( !texture.LoadImage ( request.downloadHandler.data ) )
            {
                Object.Destroy ( texture );
                texture = null;
            }
        }

        // The fallback applies only when the URL has no extension: "…/logo" tries "…/logo.png",
        // then ".jpg", then ".jpeg", and the first non-null texture wins.
        if(texture == null && (Path.GetExtension(url)==null || Path.GetExtension(url)==string.Empty))
        {
            texture = Texture2DFromWebRequest(url+".png");
            if (texture == null)
            {
                texture = Texture2DFromWebRequest(url+".jpg");
                if (texture == null)
                {
                    texture = Texture2DFromWebRequest(url + ".jpeg");
                }
            }
            
        }  
            
         
        return texture;
    }



    public static Texture2D Texture2DFromWebRequest ( string url )
    {
        Texture2D texture = null;
        UnityWebRequest request = UnityWebRequest.Get ( url );

        request.Send ();

        while ( !request.isDone )
        {
            if ( request.isHttpError || request.isNetworkError )
            {
                break;
            }
        }

        // Unlike the auto-extension loader, this returns the texture whatever LoadImage reports,
        // so any error-free response ends the fallback chain.
        if ( !request.isHttpError && !request.isNetworkError )
        {
            texture = new Texture2D ( 2 , 2 , TextureFormat.RGBA32 , false );
            texture.LoadImage ( request.downloadHandler.data );
        }

        return texture;
    }
}
