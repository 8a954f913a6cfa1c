/*
 * Loads one CSV table into memory as a list of T, mapping columns by position onto T's public
 * instance fields, and answers lookups over that list. The constructor resolves T, reads the file
 * text, then parses it. loadLines consumes configText and sets it to null, so reparsing needs
 * loadConfig with fresh text. query and loadByKey filter the rows through CQLParse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;

namespace com.seltavio.kernel
{
	/// <summary>
	/// 访问配置表文件的基类.
	/// </summary>
	public abstract class BaseConfigDao<T>
	{
		Type type;
		private FieldInfo[] fs;
		private string configName;
		private string savePath;
		private string downloadUrl;
		public string configText;
		private List<T> configs = new List<T>();
		
		public BaseConfigDao()
		{
			// Reads T from the direct base type, so a subclass must derive straight from
			// BaseConfigDao<T>.
			type = this.GetType().BaseType.GetGenericArguments()[0];
			fs = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			loadConfigText();
			loadConfig(configText);
		}
		
		public virtual string getDownLoadUrl()
		{
			return "";
		}
		
		public virtual string getSavePath()
		{
			if (savePath == null)
			{
				string name = getName();
				// For AdventureConfig this gives configs/Adventure.csv before
				// Utils.toStreamingAssetsPath converts it.
				string path = "configs/" + name + ".csv";
				savePath = path;
				savePath = kernel.Utils.toStreamingAssetsPath(savePath);
			}
			return savePath;
		}
		
		public virtual string getName()
		{
			if (configName == null)
			{
				string className = type.Name;
				// Drops as many trailing characters as the suffix has, without checking that the
				// name ends with it.
				string name = className.Substring(0, className.Length - "Config".Length);
				configName = name;
			}
			return configName;
		}
		
		public void loadConfigText()
		{
			try
			{
				Encoding utf8 = Encoding.GetEncoding("GB2312");
				StreamReader reader = new StreamReader(getSavePath(), utf8);
				configText = reader.ReadToEnd();
				reader.Close();
			}
			catch(System.Exception e)
			{
				Logger.Log("BaseConfigDao-downloadConfigText", e);
			}
		}
		
		public void loadConfig(string text)
		{
			try
			{
				configs.Clear();
				
				configText = text;
				List<string> lines = null;
				lines = loadLines();
				// Starts at 1 to skip the header row.
				for (int i=1;i<lines.Count;i++)
				{
					string line = lines[i];
					// The added comma lets the last field end like the others.
					line += ",";
					string[] dataStrs = new string[fs.Length];
					bool isFind = false;
					int commaNum = 0;
					int lastPosition = 0;
					for (int j=0;j<line.Length;j++)
					{
						// Inside quotes a comma is data, and a doubled quote stands for one quote
						// without closing the field.
						if (line[j] == '"')
						{
							if (!isFind)
							{
								isFind = true;
								continue;
							}
							else if (j < line.Length-1 && line[j+1] == '"')
							{
								j++;
							}
							else
							{
								isFind = false;
							}
						}
						
						if (line[j]==(',') && !isFind)
						{
							string data = line.Substring(lastPosition, j - lastPosition);
							if (data.StartsWith("\""))
							{
								data = data.Substring(1,data.Length-2);
								data = data.Replace("\"\"", "\"");
							}
							if (commaNum < fs.Length)
								dataStrs[commaNum] = data;
							commaNum++;
							lastPosition = j + 1;
						}
					}
					// Keeps only rows with one value per field; an empty line reads as a lone
					// comma and is not logged.
					if (commaNum == fs.Length)
						addConfig(dataStrs);
					else if (line != ",")
					{
						Logger.Log("BaseConfigDao-loadConfig:some err!", null);
					}
				}
			}
			catch (System.Exception e)
			{
				Logger.Log("BaseConfigDao-loadConfig", e);
			}
		}
		
		/// <summary>
		/// 转换赋值.
		/// </summary>
		public void addConfig(string[] values)
		{
			// T needs a public parameterless constructor; CQLParse.getVal converts each text value
			// to its field's type.
			Object obj = type.Assembly.CreateInstance(type.FullName);

			for (int i = 0; i < values.Length; i++)
			{
				FieldInfo field = fs [i];
				object val = CQLParse.getVal(field.FieldType, values[i]);
				field.SetValue (obj, val);
			}
			configs.Add((T)obj);
		}
		
		/// <summary>
		/// 读取文件列表.
		/// </summary>
		public List<string> loadLines()
		{
			string[] ls = configText.Split(System.Convert.ToChar("\n"));
			List<String> result = new List<String>();
			for (int i=0;i<ls.Length;i++)
			{
				if (ls[i].EndsWith("\r"))
					ls[i] = ls[i].Substring(0, ls[i].Length-1);
				result.Add(ls[i]);
			}
			configText = null;
			return result;
		}
		
		/// <summary>
		/// 获取所有的配置项目.
		/// </summary>
		public List<T> getConfigs()
		{
			List<T> lt = new List<T>();
			// Returns a copy, so callers can change the list without touching the loaded rows.
			lt.AddRange(configs);
			return lt;
		}
		
		/// <summary>
		/// 随机返回一个.
		/// </summary>
		public T RandConfig()
		{
			T config = default(T);
			Random r = new Random();
			// With no rows loaded, the index 0 is out of range and this throws.
			config = configs[r.Next(configs.Count)];
			return config;
		}
		
		/// <summary>
		/// 按CQL指定的查询指定项目.
		/// </summary>
		public List<T> query(string cql)
		{
			List<T> results = new List<T>();
			for (int i=0;i<configs.Count;i++)
			{
				if (CQLParse.parse(cql, configs[i]))
					results.Add(configs[i]);
			}
			return results;
		}
		
		public T loadByKey(object key)
		{
			// Matches on the first field, so if that is taskNo, key 1001 queries "taskNo = 1001";
			// with no match the result is default, null for classes.
			string cql = fs[0].Name + " = " + key.ToString();
			List<T> ret = query(cql);
			if (ret.Count == 0)
				return default (T);			
			return ret[0];
		}
		
	}
}
