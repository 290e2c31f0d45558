/*
 * Static utility methods for a Unity game: searching and changing transform hierarchies,
 * projectile trajectory math, random picks, color conversion and image filters, texture cropping,
 * URL and path building, MD5 hashing and symmetric encryption. Hierarchy methods recurse
 * depth-first through Transform children. Color and encryption methods come in pairs meant to be
 * used together: RGBtoHSV/HSVtoRGB share a hue scale of 0 to 1, Encrypt/Decrypt share mode and IV,
 * and the string versions wrap them with UTF-8. The only shared state is a read-only culture-code
 * table.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;

/// <summary>
/// Static class, so the methods taking a 'this' parameter act as extension methods on Vector2 and
/// Vector3.
/// </summary>
public static class Helper 
{


    /// <summary>
    /// Culture codes read by position: LanguageToCultureCode uses the numeric value of a
    /// SystemLanguage as the index into this array.
    /// </summary>
    private static String[] TABLE = {
      "af-ZA",
      "ar-SA",
      "eu-ES",
      "be-BY",
      "bg-BG",
      "ca-ES",
      "zh-CHS",
      "cs-CZ",
      "da-DK",
      "nl-BE",
      "en-US",
      "et-EE",
      "fo-FO",
      "fi-FI",
      "fr-FR",
      "de-DE",
      "el-GR",
      "he-IL",
      "hu-HU",
      "is-IS",
      "id-ID",
      "it-IT",
      "ja-JP",
      "ko-KR",
      "lv-LV",
      "lt-LT",
      "nb-NO",
      "pl-PL",
      "pt-PT",
      "ro-RO",
      "ru-RU",
      "Cy-sr-SP",
      "sk-SK",
      "sl-SI",
      "es-ES",
      "sv-SE",
      "th-TH",
      "tr-TR",
      "uk-UA",
      "vi-VN",
      String.Empty };

    /// <summary>
    /// Depth-first, pre-order search that checks the root itself first and returns the first
    /// transform whose name matches exactly (case-sensitive), or null if none does.
    /// </summary>
    public static Transform FindTransformByName( string _name, Transform _root )
    {
      // HACK: Use of recursive search
      Transform result;

      if( _root.name.Equals( _name ) )
      {
        result = _root;
      }
      else
      {
        result = null;
        foreach( Transform child in _root )
        {
          // Stops at the first subtree that yields a hit, so among same-named descendants the one
          // reached first in child order wins.
          result = ( FindTransformByName( _name, child ) );
          if( null != result )
            break;
        }
      }

      return result;
    }

    // Recursively find a gameObject by name:
    public static GameObject FindChildByName( GameObject _root, string _name )
    {
      GameObject result;

      // Same pre-order search as FindTransformByName, but taking and returning GameObjects.
      if( _root.name.Equals( _name ) )
      {
        result = _root;
      }
      else
      {
        result = null;
        foreach( Transform child in _root.transform )
        {
          result = FindChildByName( child.gameObject, _name );
          if( null != result )
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Walks a slash-separated path such as "A/B/C" one segment per recursion level, matching only
    /// direct children at each level.
    /// </summary>
    public static GameObject FindChild(GameObject obj, string strName)
    {
      // With no parent, the leading slash makes GameObject.Find look only at scene root objects.
      if (obj == null)
      {
        return GameObject.Find ("/" + strName);
      }
      int iSlash = strName.IndexOf('/', 0);
      string strSearch;
      if (iSlash == -1)
      {
        strSearch = strName;
      }
      else
      {
        strSearch = strName.Substring(0, iSlash);
      }

      foreach (Transform child in obj.transform)
      {
        // Returns at the first child matching the segment, so a later sibling with the same name
        // is never tried even if the rest of the path fails below the first.
        if (child.gameObject.name == strSearch)
        {
          // A trailing slash, as in "A/", leaves an empty remainder and returns child A itself.
          string strSub = iSlash != -1 ? strName.Substring(iSlash + 1, strName.Length - (iSlash+1)) : string.Empty;
          if (strSub.Length > 0)
          {
            return FindChild(child.gameObject, strSub);
          }
          else
          {
            return child.gameObject;
          }


        }
      }
      return null;
    }

    /// <summary>
    /// Applies the layer to the object and, recursively, to every descendant, including inactive
    /// ones, since Transform enumeration lists them all.
    /// </summary>
    public static void HierarchicalSetLayer(GameObject obj, int layerVal)
    {
      obj.layer = layerVal;
      foreach (Transform child in obj.transform)
      {
        HierarchicalSetLayer(child.gameObject, layerVal);
      }
    }
    public static void HierarchicalClearRotations( GameObject obj )
    {
      // Sets world rotation, not local, so every object in the tree ends up axis-aligned to the
      // world.
      obj.transform.rotation = Quaternion.identity;
      foreach (Transform child in obj.transform)
      {
        HierarchicalClearRotations(child.gameObject);
      }
    }
    /// <summary>
    /// Strips ragdoll physics from the whole hierarchy: joint, rigidbody and collider on each
    /// object.
    /// </summary>
    public static void HierarchicalClearRigidBody(GameObject obj)
    {
      // no more ragdoll characters....                  
      CharacterJoint joint = obj.GetComponent<CharacterJoint>();
      if (joint != null)
      {
        // Destroy is deferred to the end of the frame, so the components still exist for the rest
        // of this frame.
        UnityEngine.Object.Destroy( joint);
      }
      Rigidbody rb = obj.GetComponent<Rigidbody>();
      if( rb != null )
      {
        UnityEngine.Object.Destroy( rb );
      }
      Collider col = obj.GetComponent<Collider>();
      if( col != null )
      {
        UnityEngine.Object.Destroy( col );
      }
      foreach( Transform child in obj.transform )
      {
        HierarchicalClearRigidBody(child.gameObject);
      }
    }
    public static void HierarchicalEnableCollider( GameObject obj, bool bEnable )
    {
      Collider col = obj.GetComponent<Collider>();
      if( col != null )
        col.enabled = bEnable;
      
      foreach (Transform child in obj.transform)
      {
        HierarchicalEnableCollider(child.gameObject, bEnable);
      }
    }

    /// <summary>
    /// With bChilds, GetComponentsInChildren also returns components on obj itself and, by default,
    /// skips inactive children. DestroyImmediate removes at once, while Destroy waits until the end
    /// of the frame.
    /// </summary>
    public static void RemoveComponents<T>( GameObject obj, bool bChilds, bool bImmediate ) where T:Component 
    {
      Component[] arr = bChilds ? (Component[])obj.GetComponentsInChildren<T>() : (Component[])obj.GetComponents<T>();
      foreach( Component comp in arr )
      {
        if( bImmediate )
          UnityEngine.Object.DestroyImmediate( comp );
        else
          UnityEngine.Object.Destroy( comp );
      }
    }

    /// <summary>
    /// Appends to rList without clearing it, so callers can collect over several roots. Unlike
    /// GetComponentsInChildren, this walk also reaches inactive children.
    /// </summary>
    public static void GetComponents<T>( GameObject obj, ref System.Collections.Generic.List<T> rList ) where T:Component
    {
      rList.AddRange(obj.GetComponents<T>());
      foreach (Transform child in obj.transform)
      {
        GetComponents<T>(child.gameObject, ref rList );
      }
    }

    public static GameObject[] GetAllActiveSceneGameObject()
    {
      // FindObjectsOfType returns only active objects, across every loaded scene.
      GameObject[] arr = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];

      return arr;
    }
    public static void HierarchicalEnablePhysics(GameObject obj, bool bEnable)
    {
      Rigidbody rb = obj.GetComponent<Rigidbody>();
      if (rb != null)
        rb.isKinematic = !bEnable;

      foreach (Transform child in obj.transform)
      {
        HierarchicalEnablePhysics(child.gameObject, bEnable);
      }
    }

    /// <summary>
    /// Adds children in pre-order and never adds goParent itself. The list is appended to, not
    /// cleared.
    /// </summary>
    public static void GetChildList( GameObject goParent, bool bRecursive, ref System.Collections.Generic.List<GameObject> list )
    {
      foreach (Transform child in goParent.transform)
      {
        list.Add(child.gameObject);
        if( bRecursive )
           GetChildList(child.gameObject, true, ref list);
      }
    }

    // converting quaternion oritentations into vectors
    // 3x3 matrix from quaternion rotation
    public static void ToMatrix3x3( Quaternion q, ref Vector3 vcX, ref Vector3 vcY, ref Vector3 vcZ )
    {
      // preventing floating point errors.
      float sqw = q.w*q.w;
      float sqx = q.x*q.x;
      float sqy = q.y*q.y;
      float sqz = q.z*q.z;
      // Dividing every term by the squared norm keeps the result a proper rotation even when q is
      // not exactly unit length.
      float inv = 1 / (sqx + sqy + sqz + sqw);

      // since sqw + sqx + sqy + sqz =1/invs*invs
      vcX.x = ( sqx - sqy - sqz + sqw )*inv;
      vcY.y = (-sqx + sqy - sqz + sqw)*inv;
      vcZ.z = (-sqx - sqy + sqz + sqw)*inv;

      float tmp1 = q.x*q.y;
      float tmp2 = q.z*q.w;
      vcX.y = 2.0f * (tmp1 + tmp2)*inv;
      vcY.x = 2.0f * (tmp1 - tmp2)*inv;

      tmp1 = q.x*q.z;
      tmp2 = q.y*q.w;
      vcX.z = 2.0f * (tmp1 - tmp2)*inv;
      vcZ.x = 2.0f * (tmp1 + tmp2)*inv;
      tmp1 = q.y*q.z;
      tmp2 = q.x * q.w;
      vcY.z = 2.0f * (tmp1 + tmp2)*inv;
      vcZ.y= 2.0f * (tmp1 - tmp2)*inv;
      
    }

    /// <summary>
    /// Solves -g/2·t² + v0·sin(A)·t - h = 0 for the times at which the projectile reaches height
    /// fH. It returns the time whose horizontal distance is closest to fS, and puts the leftover
    /// distance error in rDiff. Angle fA is in degrees.
    /// </summary>
    public static float CalcParabolicFlightTime( float fVo, float fA, float fH, float fS, float fG, ref float rDiff )
    {
      // convert angle to rad:
      fA *= Mathf.Deg2Rad;

      float a = - fG / 2f;
      float b = fVo * Mathf.Sin( fA );
      float c = -fH;

      // This is the quadratic discriminant already divided by 4a², so its square root is the
      // half-distance between the two roots.
      float disc = ( b*b - 4*a*c ) / (4*a*a);
      if( disc < 0 )
      {
        return -1f; // no flight!
      }

      // evaluate both values
      float t1 = -b / (2*a) + Mathf.Sqrt(disc);
      float t2 = -b / (2*a) - Mathf.Sqrt(disc);

      // evaluate x for both t-values, retrieve minimal diff from given fS
      float x1 = fVo * t1 * Mathf.Cos(fA);
      float x2 = fVo * t2 * Mathf.Cos(fA);

      rDiff = 0f;
      float ret = -1;
      // A match within 0.01 counts as exact and leaves rDiff at 0. Otherwise the nearer root is
      // taken and its miss is reported.
      if( Mathf.Abs( x1 - fS ) < 0.01f )
      {
        ret = t1;
      }
      else if( Mathf.Abs( x2 - fS ) < 0.01f )
      {
        ret = t2;
      }
      else
      {
        if( Mathf.Abs( x1 - fS ) < Mathf.Abs( x2 - fS ) )
        {
          ret = t1;
          rDiff = Mathf.Abs(x1-fS);
        }
        else
        {
          ret = t2;
          rDiff = Mathf.Abs(x2-fS);
        }
      }

      return ret;
    }

    public static float Sq( float val )
    {
      return val*val;
    }

    /// <summary>
    /// Height of the trajectory at horizontal distance fX: y = x·tanA - g·x²/(2·v0²·cos²A). The
    /// code writes 1/cos²A as 1 + tan²A, which gives the two quadratic terms.
    /// </summary>
    public static float ParabolicCurve( float fX, float fVo, float fA, float fG )
    {
      fA *= Mathf.Deg2Rad;
      float Dy =  Mathf.Tan( fA ) * fX + -fG/( 2  * fVo*fVo) * Sq(Mathf.Tan(fA)) * Sq(fX) 
                  + -fG/(2 * fVo*fVo)*Sq(fX);
      return Dy;

    }

    /// <summary>
    /// Inverts the trajectory equation for launch speed. It computes res = 1/v0² = 2·cos²A·(h -
    /// x·tanA)/(-g·x²) and returns 1/sqrt(res).
    /// </summary>
    public static float CalcParabolicV0( float fX, float fH, float fA, float fG )
    {
      // convert angle to rad:
      fA *= Mathf.Deg2Rad;
      // Example: x = 10, h = 0, A = 45°, g = 10 gives num = -10, den = -1000 and res = 0.01, so v0
      // = 10, which matches range = v0²·sin(2A)/g.
      float num = fH - Mathf.Tan( fA ) * fX;
      float den = -fG * fX * fX;
      float res = num / den * Sq( Mathf.Cos(fA) )*2;
      // A negative res means the target cannot be reached at this angle with positive speed, and 0
      // is returned for that case.
      if( res < 0 )
      {
        return 0f;
      }
      else
      {
        float ret = 1f / Mathf.Sqrt(res);
        return ret;
      }
    }
    /// <summary>
    /// Solves the trajectory equation for the launch angle. Writing T = tanA turns it into tS·T² +
    /// s·T + (tS - h) = 0, with tS = -g·s²/(2·v0²). Dividing by tS gives the normalized quadratic
    /// solved below. The result is in degrees, or -1 when there is no solution.
    /// </summary>
    public static float CalcParabolicAngle(float fVo, float fH, float fS, float fG)
    {
      float tS = -fG*fS*fS / (2*fVo*fVo);
      float tmp1 = fS / tS;
      float tmp2 = (tS - fH) / tS;
      // Example: v0 = 10, h = 0, s = 10, g = 10 gives tS = -5, tmp1 = -2, tmp2 = 1 and disc = 0.
      // Both roots are then T = 1, that is 45°.
      float disc = Sq(tmp1 / 2f) - tmp2;
      if( disc < 0 )
      {
        return -1f; // no solution exists for given input
      }
      float qd = Mathf.Sqrt( disc );
      float a1 = - tmp1/2f + qd;
      float a2 = -tmp1 / 2f - qd;

      
      float ret1 = Mathf.Rad2Deg * Mathf.Atan( a1 );
      float ret2 = Mathf.Rad2Deg * Mathf.Atan( a2 );

      // select the positive angle, or, if both are positiv, the one closer to pi/4
      if( ret1 < 0 && ret2 > 0 )
        return ret2;
      if( ret2 < 0 && ret1 > 0 )
        return ret1;
      // When both angles are positive and equally far from 45°, the comparison is false and ret2
      // is returned. If neither angle is positive, the result is -1.
      if( ret2 > 0 && ret1 > 0 )
        return Mathf.Abs( (ret1 - 45) ) < Mathf.Abs((ret2-45)) ? ret1 : ret2;

      return -1f;
    }

    /// <summary>
    /// Integer in [0, range-1], or 0 for a non-positive range.
    /// </summary>
    public static int Random(int range)
    {
      if (range <= 0)
      {
        return 0;
      }

      int x = (int)(UnityEngine.Random.value * range);
      // UnityEngine.Random.value can return exactly 1, which would give x == range, so the clamp
      // folds that case into the last index.
      x = Mathf.Clamp(x, 0, range - 1);

      return x;
    }
    // Returns true with percentage chance.
    public static bool Dice(int prob)
    {
      prob = Mathf.Clamp(prob, 0, 100);

      // x is uniform over 0..99, so prob = 30 returns true for the 30 values 0..29.
      int x = Random(100);

      return prob > x;
    }
    // Returns true with percentage chance.
    public static bool DiceF(float prob)
    {
      // Takes a probability in 0..1 rather than a percentage, and clamps it into that range.
      prob = Mathf.Clamp01( prob );

      float x = UnityEngine.Random.value;

      return prob > x;
    }

    /// <summary>
    /// By providing an array of ints which act like weights we return the index of the weight 
    /// </summary>
    /// <param name="aWeights"></param>
    /// <returns></returns>
    public static int RandomizeByWeights( int[] aWeights )
    {
      // Both no weights and a zero total return -1. Callers must tell this apart from a valid
      // index.
      if( aWeights == null || aWeights.Length == 0 )
        return -1;

      int iTotWeights = 0;
      for( int i=0; i<aWeights.Length; i++ )
        iTotWeights += aWeights[i];

      if( iTotWeights == 0 )
        return -1;

      float fRand = UnityEngine.Random.value;
      float fMin = 0f;
      // Walks the cumulative shares. Example: weights {1, 3} give shares 0.25 and 0.75, so a
      // random value of 0.5 fails index 0 (0.5 < 0.25) and passes index 1 (0.5 < 1.0).
      for( int i=0; i<aWeights.Length; i++ )
      {
        float fQuota = ((float)aWeights[i]) / iTotWeights;
        if( fRand < fQuota + fMin )
          return i;
        fMin += fQuota;
      }
      // Reached only when the random value is not below the final cumulative sum, such as a value
      // of exactly 1 or float rounding. Index 0 is returned then.
      return 0;
    }

    /// <summary>
    /// Returns a new shuffled array and leaves the input unchanged. Each step draws uniformly from
    /// the indices not used yet.
    /// </summary>
    public static T[] RandomizeList<T>(T[] list)
    {
      System.Collections.Generic.List<int> randomIndices =
        new System.Collections.Generic.List<int>();
      for (int i = 0; i < list.Length; i++)
      {
        randomIndices.Add(i);
      }

      System.Collections.Generic.List<T> ret =
        new System.Collections.Generic.List<T>();
      for (int i = 0; i < list.Length; i++)
      {
        int iPick = Random(randomIndices.Count);
        ret.Add(list[randomIndices[iPick]]);
        // Removing the drawn index keeps each element from being picked twice.
        randomIndices.RemoveAt(iPick);
      }

      return ret.ToArray();
    }


    /// <summary>
    /// Builds the hierarchy path of gbj, leaving out the scene root object. Each name is followed
    /// by a slash: for root A with child B and grandchild C, PathName(C) gives "B/C/", and a root
    /// object gives an empty string.
    /// </summary>
    public static string PathName(GameObject gbj)
    {
      Transform ltr = gbj.transform;
      string name = string.Empty;
      
      // The ltr.parent != ltr check stops the loop if a transform ever reports itself as its own
      // parent.
      while (ltr.parent != null && ltr.parent != ltr) 
      {
        name = name.Insert(0, ltr.gameObject.name + "/");
        ltr = ltr.parent;
      }

      return name;
    }

    /// <summary>
    /// Parses hex in AARRGGBB order without a "#" prefix. Example: "FF0000" gives opaque red,
    /// because its alpha byte is 0 and is replaced by 1. "80FF0000" gives red with alpha of about
    /// 0.5.
    /// </summary>
    public static Color HexStringToColor(string hex)
    {
      try
      {
        uint rgba = uint.Parse(hex, NumberStyles.AllowHexSpecifier);
        Color c = new Color(
            ((rgba >> 16) & 0xFF) / 255.0f,
            ((rgba >> 8) & 0xFF) / 255.0f,
            ((rgba >> 0) & 0xFF) / 255.0f,
            ((rgba >> 24) & 0xFF) / 255.0f);
        if (c.a < 0.00001)
          c.a = 1.0f;
        return c;
      } 
      catch
      {
        // Any text that does not parse as hex gives fully transparent black instead of an
        // exception.
        return new Color(0, 0, 0, 0);
      }
    }

    /// <summary>
    /// Converts RGB (0..1) to HSV, with h given as a fraction of a full turn (0..1) rather than
    /// degrees, which is the scale HSVtoRGB expects. code records which channel is the maximum and
    /// picks the hue formula for it.
    /// </summary>
    public static void RGBtoHSV(float r, float g, float b, ref float h, ref float s, ref float v)
    {
      float min, max, delta, tmp;
      
      max = r;
      min = g;
      int code = 1;

      // Example, pure green (0, 1, 0): max becomes g = 1, min r = 0, code 2, delta 1, s 1 and h =
      // 2 + 0 = 2. That is sector 2, and h ends as 2·60/360 = 0.333 with v = 1.
      if (max < g)
      {
        max = g;
        min = r;
        code = 2;
      }

      if (max < b)
      {
        max = b;
        code = 3;
      }

      if (min > b)
        min = b;

      // chroma
      delta = max - min;

      // luminance
      tmp = max;

      // Grey or black colors have no defined hue, so hue and saturation are both set to 0 to avoid
      // dividing by zero.
      if( Mathf.Abs(delta) < 0.00001f || max < 1E-6f)
      {
        // saturation and hue = 0
        s = h = 0;
      }
      else
      {
        // saturation
        s = delta / max;

        if (code == 1)
          h = (g - b) / delta;
        else if (code == 2) // green
          h = 2.0f + (b - r) / delta;
        else  // blue
          h = 4.0f + (r - g) / delta;

        if (h < 0)
          h += 6;
      }

      // Turns the hue sector index (0..6) into degrees and then into a fraction of 360.
      h = h * 60 / 360;
      h = Mathf.Clamp(h, 0, 359.999f);

      v = tmp;
    }

    /// <summary>
    /// Inverse of RGBtoHSV: h is a fraction 0..1 that is scaled to degrees, s and v are clamped to
    /// 0..1, and the integer sector ih decides which channel gets v, p, q or t.
    /// </summary>
    public static void HSVtoRGB(float h, float s, float v, ref float r, ref float g, ref float b)
    {
      h *= 360;
      h = Mathf.Clamp(h, 0, 359.9999f);

      if (s < 0)
        s = 0;
      if (v < 0)
        v = 0;

      if (s > 1)
        s = 1;
      if (v > 1)
        v = 1;

      float tmpH = h;
      
      float cs = s;
      float lm = v;

      // index of pure hue
      tmpH = tmpH / 60;

      float r1, g1, b1;
      float p, q, t;

      // Example: h = 1/3 with s = v = 1 gives 120°, sector 2 and t = 0. Then p = 0, q = 1 and t =
      // 0, so the output is (0, 1, 0), pure green.
      int ih = (int)tmpH;

      // fractional part of hue
      t = tmpH - ih;

      p = lm * (1 - cs);
      q = lm * (1 - cs * t);
      t = lm * (1 - cs * (1 - t));

      if (ih == 0)
      {
        r1 = lm;
        g1 = t;
        b1 = p;
      } 
      else if (ih == 1)
      {
        r1 = q;
        g1 = lm;
        b1 = p;
      } 
      else if (ih == 2)
      {
        r1 = p;
        g1 = lm;
        b1 = t;
      }
      else if (ih == 3)
      {
        r1 = p;
        g1 = q;
        b1 = lm;
      }
      else if (ih == 4)
      {
        r1 = t;
        g1 = p;
        b1 = lm;
      } 
      else // case 5 or h >= 360
      {
        r1 = lm;
        g1 = p;
        b1 = q;
      }
      r = r1;
      g = g1;
      b = b1;
    }
        /// <summary>
        /// Returns a blurred array of colors.
        /// <param name="colors">An array of original colors.</param>
        /// <param name="width">Width of the image to blur.</param>
        /// <param name="height">Height of the image to blur.</param>
        /// <param name="radius">Radius in pixels of the blurring.</param>
        /// </summary>
    public static Color[] Blur(Color[] srcCol, int width, int height, int radius)
    {
      float[] weights = new float[radius * 2 + 1];
      float weightSum = 0;
            
      float f0 = 1f / (2 * radius * radius);
      float f1 = 1f / Mathf.Sqrt(2 * Mathf.PI * radius * radius);
      float f2 = 1f;
      var index = -radius;
      for (var i = 0; i < weights.Length; i++)
      {
        var f = index * f2;
        // Example: radius 1 gives raw weights exp(-0.5), 1, exp(-0.5), which normalize to about
        // 0.274, 0.452, 0.274. The f1 factor cancels out in the normalization.
        weights[i] = f1 * Mathf.Exp(-f * f * f0);
        weightSum += weights[i];
        index++;
      }

      for (var i = 0; i < weights.Length; i++)
      {
        weights[i] /= weightSum;
      }

            
      Color[] tmp = new Color[width * height];
      Color[] tmp2 = new Color[width * height];
      for (int y = 0; y < height; y++)
      {
        for (int x = 0; x < width; x++)
        {
          Color val = new Color(0, 0, 0, 1);
          for (int i = 0; i < weights.Length; i++)
          {
            // Samples outside the image repeat the edge pixel, which keeps edges from darkening.
            var j = Mathf.Clamp(x + i - radius, 0, width - 1);
            int k = y;
            Color col = srcCol[k * width + j];
            val += col * weights[i];
          }

          // Alpha is not blurred: each output pixel keeps its source alpha, which overrides the
          // alpha accumulated in val.
          val.a = srcCol[y * width + x].a;

          tmp[y * width + x] = val;
        }
      }
      for (int y = 0; y < height; y++)
      {
        for (int x = 0; x < width; x++)
        {
          Color val = new Color(0, 0, 0, 1);
          for (int i = 0; i < weights.Length; i++)
          {
            var j = x;
            int k = Mathf.Clamp(y + i - radius, 0, height - 1);
            val += tmp[k * width + j] * weights[i];
          }
          val.a = tmp[y * width + x].a;
          tmp2[y * width + x] = val;

        }
      }

      return tmp2;

    }


    /// <summary>
    /// Forces a full garbage collection. With bReport, it logs managed memory before and after in
    /// megabytes, where &gt;&gt; 20 divides bytes by 1,048,576.
    /// </summary>
    public static void MemCleanup( bool bReport = false)
    {
      long pre = 0L;
      if( bReport )
        pre = GC.GetTotalMemory(false);

      GC.Collect(); // will let the c#-system autopurge unused memory
      // Passing true waits for the collection to finish before measuring, so the "after" value
      // reflects it.
      long after = GC.GetTotalMemory(true);
      if (bReport)
      {
        Debug.Log( String.Format(">> mem-used before/after clear: {0}/{1} mb", pre >> 20, after >> 20));
      }
    }

    /// <summary>
    /// Replaces rTx with a new RGB24 texture holding the bounding box of every pixel whose alpha is
    /// above 0.00001. A fully transparent texture keeps its full size.
    /// </summary>
    public static void CropTransparent(ref Texture2D rTx)
    {
      Debug.Log("CropTransparent");
      int iMinX = 9999;
      int iMaxX = -1;
      int iMinY = 9999;
      int iMaxY = -1;
      Color[] aCols = rTx.GetPixels();
      for (int j = 0; j < rTx.height; j++)
      {
        for (int i = 0; i < rTx.width; i++)
        {
          if (aCols[j * rTx.width + i].a > 0.00001f)
          {
            if (i < iMinX) iMinX = i;
            if (i > iMaxX) iMaxX = i;
            if (j < iMinY) iMinY = j;
            if (j > iMaxY) iMaxY = j;
          }
        }
      }
      // With no visible pixel, the bounds stay at 9999/-1, so min > max, and the full range is
      // used instead.
      if (iMinX > iMaxX)
      {
        iMinX = 0;
        iMaxX = rTx.width - 1;
      }
      if (iMinY > iMaxY)
      {
        iMinY = 0;
        iMaxY = rTx.height - 1;
      }
      Debug.Log("x1/x2/y1/y2: " + iMinX + "/" + iMaxX + " // " + iMinY + "/" + iMaxY);
      int iWidth = iMaxX - iMinX + 1;
      int iHeight = iMaxY - iMinY + 1;

      Debug.Log("wh: " + iWidth + "/" + iHeight);

      Texture2D tx = new Texture2D(iWidth, iHeight, TextureFormat.RGB24, false);
      Color[] aColsTx = new Color[tx.width * tx.height];
      for (int j = iMinY; j <= iMaxY; j++)
      {
        for (int i = iMinX; i <= iMaxX; i++)
        {
          // Transparent pixels inside the box are skipped and keep the default Color of all zeros.
          // Alpha is dropped anyway by the RGB24 format.
          if (aCols[j * rTx.width + i].a > 0.00001f)
            aColsTx[(j-iMinY) * tx.width + (i-iMinX)] = aCols[j * rTx.width + i];
        }
      }
      tx.SetPixels(aColsTx, 0);
      tx.Apply();

      rTx = tx;
    }

    /// <summary>
    /// Turns control characters into two-character backslash sequences, for example a newline into
    /// \n, so text fits on one line. LiteralsToEscape undoes the same eight replacements.
    /// </summary>
    public static string EscapeToLiteral(string s)
    {
		s = s.Replace("\t", "\\t");
		s = s.Replace("\n", "\\n");
		s = s.Replace("\r", "\\r");
		s = s.Replace("\a", "\\a");
		s = s.Replace("\b", "\\b");
		s = s.Replace("\f", "\\f");
		s = s.Replace("\v", "\\v");
		s = s.Replace("\0", "\\0");
		return s;
    }
    public static string LiteralsToEscape(string s)
    {
		s = s.Replace("\\t", "\t");
		s = s.Replace("\\n", "\n");
		s = s.Replace("\\r", "\r");
		s = s.Replace("\\a", "\a");
		s = s.Replace("\\b", "\b");
		s = s.Replace("\\f", "\f");
		s = s.Replace("\\v", "\v");
		s = s.Replace("\\0", "\0");
		return s;
    }

    public static string FormUrl(string strFile, bool bUseEditorSwitch=false)
    {
      strFile = strFile.Replace("\\", "/");

      string ret = strFile;
      if (Application.isWebPlayer)
      {
        if (!ret.StartsWith("file://") && !ret.StartsWith("http://"))
        {
          string urlExe = Application.absoluteURL.Replace("\\", "/");		// To make it equal to the editor
          // Drops the trailing player file name so the base points at its folder.
          if (urlExe.EndsWith(".unity3d"))
          {
            int i = urlExe.LastIndexOf("/");
            if (i != -1)
            {
              urlExe = urlExe.Substring(0, i);
            }
          }

          while (urlExe.EndsWith("/"))
            urlExe = urlExe.Remove(urlExe.Length - 1, 1);

          if (urlExe.Length > 0)
            urlExe += "/";

          ret = urlExe + strFile;
        }
        else
        {
          // The path is a complete path because it was specified an address
          ret = ret.Remove(0, 7);		// Remove "file://"				
          if (Application.absoluteURL.Length > 7)
            ret = ret.Insert(0, Application.absoluteURL.Substring(0, 7));		// http:// or file://
        }
      }

      if( !ret.StartsWith( "file://" ) &&!ret.StartsWith( "http://" ) )
      {
        ret = ret.Insert( 0,Application.isEditor || !Application.isWebPlayer?"file://":"http://" );			  
      }

      return ret;
    }

    public static string FormStreamingAssetPath( string strFile )
    {
      string aout = Path.Combine(Application.streamingAssetsPath, strFile);
      return aout;
    }

    public static void Swap<T>( ref T a, ref T b ){ T tmp = b; b = a; a = tmp; }

    /// <summary>
    /// Raises partly transparent pixels to at least fMinAlpha. Fully transparent pixels stay at 0.
    /// </summary>
    public static void ApplyMinAlpha(Texture2D tx, float fMinAlpha)
    {
      // to security shader like the decal one, assure nice alpha values
      Color[] aCols = tx.GetPixels();
      bool bDirty = false;
      for( int i=0; i<aCols.Length; i++ )
      {
        if( aCols[i].a > 0f && aCols[i].a < fMinAlpha )
        {
          aCols[i].a = fMinAlpha;
          bDirty = true;
        }
      }
      // Uploads to the GPU only when a pixel changed. Apply(false) leaves the mipmaps as they are.
      if( bDirty )
      {
        tx.SetPixels( aCols );
        tx.Apply(false);
      }
    }

    /// <summary>
    /// Fraction of clearly opaque pixels (alpha &gt; 0.5) whose RGB lies within fTol of colRef on
    /// every channel. Example: 10 opaque pixels of which 4 match give 0.4. Returns 0 when there are
    /// no opaque pixels.
    /// </summary>
    public static float GetColorPortion( Color[] aCols, Color colRef, float fTol )
    {
      int iCount = 0;
      int iPixelCount = 0;

      for( int i=0; i<aCols.Length; i++ )
      {
        if( aCols[i].a > 0.5f )
        {
          if( (Mathf.Abs(colRef.r - aCols[i].r)< fTol) &&
              (Mathf.Abs(colRef.g - aCols[i].g)< fTol) &&
              (Mathf.Abs(colRef.b - aCols[i].b)< fTol))
          {
            iCount++;
          }
          iPixelCount++;

        }
      }
      if( iPixelCount > 0 )
        return (float)iCount / (float)iPixelCount;
      else
        return 0f;
    }

    public static string Vec3ToStr( this Vector3 vc )
    {
      return string.Format("{0:0.0000} / {1:0.0000} / {2:0.0000}", vc.x, vc.y, vc.z);
    }


    /// <summary>
    /// Vector3 is a struct passed by value, so the caller's vector is unchanged. The method returns
    /// a copy with y set to 0.
    /// </summary>
    public static Vector3 ClearedY( this Vector3 vc )
    {
      vc.y = 0;
      return vc;
    }

    public static Vector2 XY( this Vector3 vc )
    {
      return new Vector2( vc.x, vc.y );
    }

    public static Vector3 XYZ( this Vector2 vc )
    {
      return new Vector3( vc.x, vc.y, 0 );
    }

    public static bool IsZero( this Vector3 vc )
    {
      // A squared length under 0.00001 means a length under about 0.0032.
      return vc.sqrMagnitude < 0.00001f;
    }


    // helper-methods for exponential decay (in frame-rate independent FPS game-context)
    // pow(v, time*60)
    public static float Filv( float fVal, float fFrameTime )
    {
      return Mathf.Pow( fVal, fFrameTime*60f );
    }


    /// <summary>
    /// Only logs a warning and does not pause anything.
    /// </summary>
    public static void PauseInEditor()
    {
      Debug.LogWarning("PauseInEditor() only works in Editor...");
    }
    #region ContourHelpers
   
    // Gaussian Blur for cubemaps
    public static void BlurCubemap(Cubemap cube, int iRadius)
    {
      // Returns without changes when the blur diameter is not smaller than the face width.
      if( iRadius*2+1 >= cube.width )
        return;

      // Get current sides
      CubemapSide[] aSides = new CubemapSide[6];
      // All six faces are read before any are written, so blurred output never feeds back into a
      // later face.
      for (int k = 0; k < 6; k++)
      {
        aSides[k] = new CubemapSide();
        aSides[k].aCols = cube.GetPixels((CubemapFace)k);
      }

      // process caps
      int width = cube.width;
      int height = cube.height;

      for (int k = 0; k < 6; k++)
      {
        // for each side, allocate new cols and for each pixel, accumulate over radius
        Color[] aSideCols = new Color[width * height];
        for (int j = 0; j < height; j++)
        {
          for (int i = 0; i < width; i++)
          {
            // accumulate over radius
            int n = 0;
            float r = 0;
            float g = 0;
            float b = 0;
            for (int jRad = -iRadius; jRad <= iRadius; jRad++)
            {
              for (int iRad = -iRadius; iRad <= iRadius; iRad++)
              {
                // Keeps only offsets inside the circle. Example: iRadius 1 keeps the center and
                // its four direct neighbors, 5 samples, and drops the corners, where 1 + 1 > 1.
                if (iRad * iRad + jRad * jRad > iRadius * iRadius)
                  continue;
                int iSrc = Mathf.Clamp(i + iRad, 0, width - 1);
                int jSrc = Mathf.Clamp(j + jRad, 0, height - 1);
                // Rows are flipped the same way when reading and writing, so the blur keeps the
                // face orientation. Output alpha is always 1.
                Color col = aSides[k].aCols[iSrc + (height - jSrc - 1) * width];
                n  = n + 1;
                r += col.r;
                g += col.g;
                b += col.b;
              }
            }
            Color acc = new Color(r / n, g / n, b / n, 1f);
            aSideCols[i + (height - j - 1) * width] = acc;
          }
        }
        // commit
        cube.SetPixels( aSideCols, (CubemapFace)k );
      }
      // Rebuilds mipmaps from the blurred faces. Passing false keeps the cubemap readable for
      // later GetPixels calls.
      cube.Apply(true, false);
    }
#endregion




    // md5 hashes of bytes
    public static string GetMd5Hash(byte[] input)
    {
      if (input == null || input.Length == 0)
      {
        return string.Empty;
      }
      // Create a new instance of the MD5CryptoServiceProvider object.
      MD5 md5Hasher = MD5.Create();

      // Convert the input string to a byte array and compute the hash.
      byte[] data = md5Hasher.ComputeHash(input);

      // Create a new Stringbuilder to collect the bytes
      // and create a string.
      StringBuilder sBuilder = new StringBuilder();

      // Loop through each byte of the hashed data 
      // and format each one as a hexadecimal string.
      for (int i = 0; i < data.Length; i++)
      {
        sBuilder.Append(data[i].ToString("x2"));
      }

      // Return the hexadecimal string.
      return sBuilder.ToString();
    }

    /// <summary>
    /// Any exception while opening or hashing is swallowed and gives an empty string. When that
    /// happens, Reset is not called on the stream.
    /// </summary>
    public static string GetMd5HashForFile( string strFile )
    {
      string ret = string.Empty;
      try
      {
        FileStreamOut fo = new FileStreamOut( strFile );
        ret = GetMd5HashFromStream(fo);
        fo.Reset();
      }
      catch(Exception )
      {
      }
      return ret;
    }

    // md5 hashes of file streams
    public static string GetMd5HashFromStream( FileStreamOut stream )
    {
      if( stream == null || stream.FileBaseStream==null )
      {
        return string.Empty;
      }
      // Create a new instance of the MD5CryptoServiceProvider object.
      MD5 md5Hasher = MD5.Create();

      // Convert the input string to a byte array and compute the hash.
      byte[] data = md5Hasher.ComputeHash(stream.FileBaseStream);

      // Create a new Stringbuilder to collect the bytes
      // and create a string.
      StringBuilder sBuilder = new StringBuilder();

      // Loop through each byte of the hashed data 
      // and format each one as a hexadecimal string.
      for (int i = 0; i < data.Length; i++)
      {
        sBuilder.Append(data[i].ToString("x2"));
      }

      // Return the hexadecimal string.
      return sBuilder.ToString();
    }




    /// <summary>
    /// Symmetric encryption in CBC mode with PKCS7 padding, the default. The output length is
    /// rounded up to a multiple of 16, so 20 input bytes give 32. Decrypt matches this only because
    /// both methods use the same IV. On any exception, such as a key length Rijndael rejects, the
    /// message is logged and null is returned.
    /// </summary>
    public static byte[] Encrypt(byte[] aData, byte[] keycode)
    {
      byte[] ret = null;

      try
      {
        // encrypt
        using(RijndaelManaged encryptor = new RijndaelManaged() )
        {
          encryptor.Mode = System.Security.Cryptography.CipherMode.CBC;
          encryptor.KeySize = 128;
          encryptor.Key = keycode;
          encryptor.IV = new byte[16];
          ICryptoTransform transform = encryptor.CreateEncryptor(encryptor.Key, encryptor.IV);
          MemoryStream memstrm = new MemoryStream();

          CryptoStream crypstrm = new CryptoStream(memstrm, transform, CryptoStreamMode.Write);
          crypstrm.Write(aData, 0, aData.Length);
          // Closing flushes the final padded block into memstrm. Without it, ToArray would miss
          // the last block.
          crypstrm.Close(); // this basically flushes everything in there
          ret = memstrm.ToArray();
        }
      }
      catch( Exception ex )
      {
        Debug.LogWarning( ex.Message );
      }
      return ret;
    }
    /// <summary>
    /// Decrypts the cipher text.
    /// </summary>
    public static byte[] Decrypt(byte[] aCipherText, byte[] keycode)
    {
      byte[] ret = null;
      try
      {
        // decrypt
        using (RijndaelManaged decryptor = new RijndaelManaged())
        {
          decryptor.Mode = System.Security.Cryptography.CipherMode.CBC;
          decryptor.KeySize = 128;
          decryptor.Key = keycode;
          decryptor.IV = new byte[16];

          ICryptoTransform transform = decryptor.CreateDecryptor(decryptor.Key, decryptor.IV);
          MemoryStream memstrm = new MemoryStream();

          CryptoStream crypstrm = new CryptoStream(memstrm, transform, CryptoStreamMode.Write);
          crypstrm.Write(aCipherText, 0, aCipherText.Length);
          crypstrm.Close();
          ret = memstrm.ToArray();
        }
      }
      catch (Exception ex)
      {
        Debug.LogWarning(ex.Message);
      }
      return ret;
    }

    public static byte[] EncryptString(string strPlainText, byte[] key)
    {
      return Encrypt(System.Text.Encoding.UTF8.GetBytes(strPlainText), key);
    }

    /// <summary>
    /// Returns null when decryption fails and also when it gives zero bytes.
    /// </summary>
    public static string DecryptString(byte[] aCipherText, byte[] key)
    {
      byte[] aText = Decrypt(aCipherText, key);
      if (aText != null && aText.Length > 0)
      {
        return System.Text.Encoding.UTF8.GetString(aText, 0,  aText.Length);
      }
      return null;
    }

   /// <summary>
    /// Crops/shrinks a texture so only visible pixels remain..
    /// </summary>
    /// <param name="rTx"></param>
    public static void CropTransparent( ref Texture2D rTx, bool bSaveWithAlpha )
    {
      Debug.Log( "CropTransparent");
      int iMinX = 9999;
      int iMaxX = -1;
      int iMinY = 9999;
      int iMaxY = -1;
      Color[] aCols = rTx.GetPixels();
      for( int j=0; j<rTx.height; j++ )
      {
        for( int i=0; i<rTx.width; i++ )
        {
          if( aCols[ j*rTx.width + i].a > 0.00001f )
          {
            if( i < iMinX ) iMinX = i;
            if( i > iMaxX ) iMaxX = i;
            if( j < iMinY ) iMinY = j;
            if( j > iMaxY ) iMaxY = j;
          }
        }
      }
      // With no visible pixel, the clamps give min = width-1 and max = 0. Then min > max for any
      // texture wider than one pixel, and the reset below chooses the full size.
      iMinX = Mathf.Clamp( iMinX, 0, rTx.width-1 );
      iMaxX = Mathf.Clamp( iMaxX, 0, rTx.width-1 );
      iMinY = Mathf.Clamp( iMinY, 0, rTx.height - 1 );
      iMaxY = Mathf.Clamp( iMaxY, 0, rTx.height - 1);

      if( iMinX > iMaxX )
      {
        iMinX = 0;
        iMaxX = rTx.width - 1;
      } 
      if( iMinY > iMaxY )
      {
        iMinY = 0;
        iMaxY = rTx.height - 1;
      }

      Debug.Log( "x1/x2/y1/y2: "+iMinX+"/"+iMaxX+" // "+iMinY+"/"+iMaxY );
      int iWidth = iMaxX-iMinX+1;
      int iHeight = iMaxY-iMinY+1;

      Debug.Log( "wh: "+iWidth+"/"+iHeight);

      Texture2D tx = new Texture2D( iWidth, iHeight, bSaveWithAlpha ? rTx.format : TextureFormat.RGB24, false );
      Color[] aColsTx = new Color[tx.width*tx.height];
      for( int j=iMinY; j<=iMaxY; j++ )
      {
        for( int i=iMinX; i<=iMaxX; i++ )
        {
          if( aCols[ j*rTx.width + i].a > 0.00001f )
            aColsTx[ (j-iMinY)*tx.width + (i-iMinX) ] = aCols[ j*rTx.width+ i];
        }
      }

      tx.SetPixels( aColsTx, 0 );
      tx.Apply();
      rTx = tx;
    }

    /// <summary>
    /// Raises the HSV value of srcCol to at least fMin while keeping its hue, saturation and alpha.
    /// Example: (0.2, 0, 0) with fMin 0.5 becomes (0.5, 0, 0). A bright enough color is returned as
    /// is.
    /// </summary>
    public static Color MinBrightness( float fMin, Color srcCol )
    {
      float hue = 0f, saturation = 0f, brightness = 0f, r1 = 0f, g1 = 0f, b1 = 0f;

      Helper.RGBtoHSV(srcCol.r, srcCol.g, srcCol.b, ref hue, ref saturation, ref brightness);

      if (brightness < fMin)
      {
        brightness = fMin;
        Helper.HSVtoRGB(hue, saturation, brightness, ref r1, ref g1, ref b1);
        srcCol.r = r1;
        srcCol.g = g1;
        srcCol.b = b1;
      }
      return srcCol;
    }

    /// <summary>
    /// Holds one face's pixels so BlurCubemap can read every original face before writing any.
    /// </summary>
    private class CubemapSide
    {
      public Color[] aCols;
     
   
    }
   
    // turns an enum.Language type into a culture code
    public static string LanguageToCultureCode(SystemLanguage lang)
    {
      int iLang = (int)lang;
      // Indices past the end of TABLE return an empty string instead of throwing.
      if (iLang < TABLE.Length)
        return TABLE[iLang];
      return string.Empty;
    }
}
