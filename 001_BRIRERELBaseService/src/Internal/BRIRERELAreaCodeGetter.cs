/*
 * Finds the area code for a GPS position from data files under the streaming assets CountryCode
 * folder. It first tests the border polygon that matched last. Otherwise a k-d tree of cities,
 * built once from a protobuf list, gives nearby cities, and their area codes' border files are
 * loaded and tested by ray casting. A polygon hit returns type 0; with no hit, the last returned
 * neighbour's code is returned as type 1.
 */
using System;
using UnityEngine;
using KdTree.Math;
using KdTree;
using System.Collections.Generic;
using System.IO;
using com.brirerel.pubmodule.areacode.wire;

namespace BRIREREL.Base.Service.Internal
{
	/// <summary>
	/// type is 0 for a border-polygon match and 1 for the nearby-city fallback; ac is the area code
	/// in upper case.
	/// </summary>
	public class AreaCodeGetterResult 
	{
		public int type;
		public string ac;
		public AreaCodeGetterResult(int type, string ac)
		{
			this.type = type;
			this.ac = ac;
		}
	}

	public class BRIRERELAreaCodeGetter
	{


		string mStreamingAssetsPath = "";
		string mPersistentDataPath = "";
		/// <summary>
		/// Both caches start null: the first lookup that needs the city tree fills it, and every
		/// polygon hit replaces the border model.
		/// </summary>
		private KdTree<int, string> mKDTreeRef = null;
		private DJIACBorderLineModel mBorderLineRef = null;

		private Action<AreaCodeGetterResult> mGPSCountryCodeCallback = null;
		static int INT_NUM_OF_NEAR_CITY = 100;
		static int INT_NUM_OF_AREA = 30;

		static int RESULT_TYPE_POLYGON = 0;
		static int RESULT_TYPE_NEAR_CITY = 1;

		public BRIRERELAreaCodeGetter()
		{
			mStreamingAssetsPath = Application.streamingAssetsPath;
			mPersistentDataPath = Application.persistentDataPath;
			Debug.Log("CountryCode: mStreamingAssetsPath:" + Application.streamingAssetsPath);
			Debug.Log("CountryCode: mPersistentDataPath:" + Application.persistentDataPath);
		}

		public void AddFirmwareUpgradeCfgCallback(Action<AreaCodeGetterResult> action)
		{
			mGPSCountryCodeCallback = action;
		}

		public void RemoveFirmwareUpgradeCfgCallback()
		{
			this.mGPSCountryCodeCallback = null;
		}


		public AreaCodeGetterResult getAreaCodeByGPS(float latitude, float longitude)
		{
			Debug.Log("CountryCode:异步获取GPS国家码");

			// Degrees become integers scaled by one million, to be compared with the integer
			// points in the data files.
			int lat = DJIACUtil.transGPS(latitude);
			int lng = DJIACUtil.transGPS(longitude);
			return getAreaCodeByGPS(lat, lng);
		}

		private AreaCodeGetterResult getAreaCodeByGPS(int lat, int lng)
		{
			KdTree<int, string> areaCodeKDTree = null;
			string moreData = null;

			// A point inside the previously matched border returns at once, skipping the tree and
			// the file reads.
			if (mBorderLineRef != null)
			{
				DJIACBorderLineModel borderLineModel = mBorderLineRef;
				if (borderLineModel != null)
				{
					if (getIsInByGPSAndBorderLine(lat, lng, mBorderLineRef)) {
						return new AreaCodeGetterResult(RESULT_TYPE_POLYGON, borderLineModel.ac.ToUpper());
					}

				}
			}

			if (mKDTreeRef == null)
			{
				string filePath = "city_list_w.txt";
				areaCodeKDTree = readCityFileKD(filePath);
				if (areaCodeKDTree == null)
				{
					return null;
				}
			}
			else
			{
				areaCodeKDTree = mKDTreeRef;
			}
			try
			{
				// The key puts longitude first and negates latitude, the same layout used when the
				// tree was built, so distances are measured consistently.
				var result = areaCodeKDTree.GetNearestNeighbours(new int[] { lng, -lat }, INT_NUM_OF_NEAR_CITY);
				if (result == null)
				{
					return null;
				}
				HashSet<string> memoryRecord = new HashSet<string>();
				int count = 0;
				int len = result.Length;
				if (len == 0)
				{
					return null;
				}
				// Fallback code if no tested border contains the point.
				moreData = result[result.Length - 1].Value;
				// Walks from the end of the array down to index 1; the set skips area codes
				// already tested, since many neighbours share one code.
				for (int i = len - 1; i > 0; i--)
				{
					string value = result[i].Value;
					if (!memoryRecord.Contains(value))
					{
						memoryRecord.Add(value);
						string path = getBorderPathByAc(value.ToLower());
						if (getIsInByGPSAndAc(lat, lng, path))
						{
							return new AreaCodeGetterResult(RESULT_TYPE_POLYGON, value.ToUpper());
						}
						else
						{
							count++;
						}
						// Each distinct code that is tested and missed counts, so at most 30
						// border files are read per lookup.
						if (count >= INT_NUM_OF_AREA)
						{
							break;
						}
					}
				}
				if (moreData != null)
				{
					return new AreaCodeGetterResult(RESULT_TYPE_NEAR_CITY, moreData.ToUpper());
				}
			}
			catch (Exception)
			{
	
			}
			// Any exception from the tree query or the border tests also ends here with null.
			return null;

		}
		private KdTree<int, string> readCityFileKD(string filePath)
		{

			DJIACCityListModel cityList = null;
			try
			{
				// Example: filePath "city_list_w.txt" reads <streaming
				// assets>/CountryCode/city_list_w.txt. A missing or unparsable file is logged and
				// leaves cityList null.
				using (MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(string.Format("{0}{1}{2}", mStreamingAssetsPath, "/CountryCode/", filePath))))
				{
					cityList = ProtoBuf.Serializer.Deserialize<DJIACCityListModel>(memoryStream);
					Debug.Log("CountryCode:" + cityList.CityList.Count);
				}
			}
			catch (Exception e)
			{
				Debug.Log("CountryCode:" + e);
			}

			KdTree<int, string> areaCodeKDTree = new KdTree<int, string>(2, new IntMath());
			int count = 0;

			if (cityList != null)
			{
				foreach (DJIACCityModel city in cityList.CityList)
				{
					count++;
					try
					{
						// A city whose insert throws is logged and skipped, so one bad entry does
						// not stop the build.
						areaCodeKDTree.Add(new int[] { city.lng, -city.lat }, city.ac);
					}
					catch (Exception e)
					{
						Debug.Log(e);
					}
				}
			}

			// Cached even when empty, so a failed file read is not retried on later lookups.
			mKDTreeRef = areaCodeKDTree;
			return areaCodeKDTree;
		}

		public string DataPath
		{
			get
			{
				if (Application.isMobilePlatform)
				{
					return mPersistentDataPath + "/";
				}
				if (Application.platform == RuntimePlatform.WindowsPlayer)
				{
					return mStreamingAssetsPath + "/";
				}
				if (Application.isEditor)
				{
					return mStreamingAssetsPath + "/";
				}
				if (Application.platform == RuntimePlatform.OSXPlayer)
				{
					return mStreamingAssetsPath + "/";
				}
				if (Application.platform == RuntimePlatform.OSXEditor)
				{
					int index = Application.dataPath.LastIndexOf('/');
					return Application.dataPath.Substring(0, index + 1);
				}

				return "c:/";
			}
		}

		private string getBorderPathByAc(string ac)
		{
			// Example: code "ab" maps to <streaming assets>/CountryCode/ac/ab_w.txt.
			return string.Format(mStreamingAssetsPath + "/CountryCode" + "/ac/{0}_w.txt", ac);
		}
		private bool getIsInByGPSAndAc(int latitude, int longitude, string path)
		{
			DJIACBorderLineModel borderLineModel = null;
			try
			{

				using (MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(path)))
				{
					borderLineModel = ProtoBuf.Serializer.Deserialize<DJIACBorderLineModel>(memoryStream);
					Debug.Log("CountryCode:" + borderLineModel.polygonList.Count);
				}

			}
			catch (Exception e)
			{
				Debug.Log("CountryCode:" + e);
			}
			// A missing or unreadable file leaves the model null, which reads as outside.
			return getIsInByGPSAndBorderLine(latitude, longitude, borderLineModel);
		}

		private bool getIsInByGPSAndBorderLine(int latitude, int longitude, DJIACBorderLineModel borderLineModel)
		{
			if (borderLineModel != null && borderLineModel.polygonList != null)
			{
				foreach (DJIACPolygonList list in borderLineModel.polygonList)
				{
					List<DJIACLatLngPair> pointList = list.pointList;
					if (pointInPolygon(pointList, latitude, longitude))
					{
						// A hit caches this model so the next lookup tries it first.
						mBorderLineRef = borderLineModel;
						return true;
					}
				}
			}

			return false;
		}
		/// <summary>
		/// Ray casting along the latitude axis. Each edge runs from the previous point j to point
		/// i, and the last point closes the ring. An edge flips the flag when its longitude span
		/// includes lng and its interpolated latitude at lng lies below lat; an odd number of flips
		/// means inside. Example: square corners (lat,lng) (0,0),(0,10),(10,10),(10,0) with query
		/// (5,5): only the edge at lat 0 flips, so the result is true. An empty list returns false.
		/// </summary>
		private bool pointInPolygon(List<DJIACLatLngPair> list, int lat, int lng)
		{
			int count = list.Count;
			int i;
			int j = count - 1;
			bool oddNodes = false;
			for (i = 0; i < count; i++)
			{
				var point = list[i];
				var preivouPoint = list[j];
				int nextlat = point.lat;
				int nextlng = point.lng;
				int prevLat = preivouPoint.lat;
				int prevLng = preivouPoint.lng;
				if (((nextlng < lng) && (prevLng >= lng)) || ((prevLng < lng) && (nextlng >= lng)))
				{
					if ((nextlat <= lat) || (prevLat <= lat))
					{
						if (nextlat + (double)(lng - nextlng) / (prevLng - nextlng) * (prevLat - nextlat) < lat)
						{
							oddNodes = !oddNodes;
						}
					}
				}
				j = i;
			}
			return oddNodes;

		}
	}
}
