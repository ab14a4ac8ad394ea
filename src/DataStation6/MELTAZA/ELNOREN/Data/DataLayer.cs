/*
 * Resolves assemblies the runtime cannot find on its own, and defines a bindable warning message
 * holding text, an id and a clickable flag. CurrentDomain_AssemblyResolve picks one of two
 * strategies according to UseDllIndexer, which Initialise reads from a machine setting. Both
 * strategies ignore requests with no requesting assembly and send logging to a separate resolve
 * log for the call. Both check a cache first and then ask the application-information plugins in
 * order, using a set of in-progress keys to block re-entrant queries. The fallback then differs:
 * the index strategy asks the DLL index built by CreateDllIndex for a file by simple name and
 * version, while the other scans two directories inside a temporary AppDomain. Shutdown deletes
 * the index file and stops the indexer.
 */
using System;
using System.Windows;
using MELTAZA.ELNOREN.Tools;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Linq;
using MELTAZA.ELNOREN.Plugins;
using System.IO;

namespace MELTAZA.ELNOREN.Data
	{
		/// <summary>
		/// As a DependencyObject its values live in the WPF property system, so bindings and the
		/// CLR accessors below see the same value; unset, Message and MessageID are null and
		/// HasActionIfClicked is false.
		/// </summary>
		public class WarningMessage : DependencyObject
			{
				public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(WarningMessage));

				public static readonly DependencyProperty MessageIDProperty = DependencyProperty.Register(nameof(MessageID), typeof(string), typeof(WarningMessage));

				public static readonly DependencyProperty HasActionIfClickedProperty = DependencyProperty.Register(nameof(HasActionIfClicked), typeof(bool), typeof(WarningMessage));

				public string Message
					{
						get { return (string)GetValue(MessageProperty); }
						set { SetValue(MessageProperty, value); }
					}

				public string MessageID
				{
					get { return (string)GetValue(MessageIDProperty); }
					set { SetValue(MessageIDProperty, value); }
				}

				public bool HasActionIfClicked
				{
					get { return (bool)GetValue(HasActionIfClickedProperty); }
					set { SetValue(HasActionIfClickedProperty, value); }
				}
			}

		public class AssemblyManager
			{
				/// <summary>
				/// Accumulates the full paths of DLLs that failed a reflection-only load, each
				/// ending in CRLF; it is handed to every directory scan so those files are skipped,
				/// and it only ever grows.
				/// </summary>
				private string unloadableDLLs = "";

				public DSFrameworkManager FrameworkManager { get; set; }
				/// <summary>
				/// Keyed by assembly full name; the index strategy also stores entries under the
				/// requested, possibly remapped, name.
				/// </summary>
				private Dictionary<string, Assembly> LoadedAssemblies { get; set; }
				/// <summary>
				/// Null until CreateDllIndex runs and again after Shutdown.
				/// </summary>
				private DllIndexManager? IndexManager { get; set; }
				/// <summary>
				/// Must be set before CreateDllIndex, which passes it to the index manager and
				/// derives the alternative root from it.
				/// </summary>
				public DirectoryInfo OBRootDir { get; set; }
				public IList<string>? ExplicitDirectoriesToIncludeFromRoot { get; set; }
				/// <summary>
				/// Used only by the non-index strategy and keyed
				/// "requesterFullName:requestedFullName"; null results are cached too, so a failed
				/// pair is not searched again.
				/// </summary>
				private Dictionary<string, Assembly?> AttemptedAssemblies { get; set; }
				/// <summary>
				/// Holds the keys of requests currently being put to the plugins; plugin code can
				/// trigger a nested resolve for the same pair, and a key already present makes that
				/// nested call skip the plugins.
				/// </summary>
				private HashSet<string> AssembliesAlreadyBeingQueriedInAppInfo { get; set; }
				/// <summary>
				/// False until Initialise runs, so requests made before then use the non-index
				/// strategy.
				/// </summary>
				public bool UseDllIndexer { get; set; }

				public AssemblyManager(DSFrameworkManager frameworkManager)
					{
						FrameworkManager = frameworkManager;
						LoadedAssemblies = new Dictionary<string, Assembly>();
						AttemptedAssemblies = new Dictionary<string, Assembly?>();
						AssembliesAlreadyBeingQueriedInAppInfo = new HashSet<string>();
					}

				/// <summary>
				/// Both strategies catch their own exceptions and return null on failure, so a
				/// failed lookup leaves the runtime to raise its usual load error.
				/// </summary>
				public Assembly? CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
					{
						OBLogger.WriteOBLog("CurrentDomain_AssemblyResolve", "Requested: " + args.Name + " -- Requester: " + args.RequestingAssembly, -1);

						Assembly? resolvedAssembly = null;


						if (UseDllIndexer)
							{
								resolvedAssembly = AssemblyResolveWithDLLIndexer(args);
							}
						else
							{
								resolvedAssembly = AssemblyResolveWithoutDLLIndexer(args);
							}

						return resolvedAssembly;
					}

				/// <summary>
				/// Only two exact display strings are remapped to another version; any other name,
				/// even one that differs only in spacing or culture, comes back unchanged.
				/// </summary>
				private string ReplaceVersion(string assemblyName)
					{
						string replaceWith = assemblyName;
						if (assemblyName == "osEngine, Version=1.12.3818.19751, Culture=neutral, PublicKeyToken=null")
							{
								// Physio Trainer (and possibly more) is looking for the FEDoctor version 1.12.3818.19751 of osEngine.  This causes exceptions.  Replacing with the 1.12.3798.19333 version gives a working loader.
								replaceWith = "osEngine, Version=1.12.3798.19333, Culture=neutral, PublicKeyToken=null";
								OBLogger.WriteOBLog("DLLIndex", "Special Version Mapping: osEngine.dll " + assemblyName + " -> " + replaceWith, 0);
							}
						else if (assemblyName == "OBCLMain, Version=1.12.4892.25684, Culture=neutral, PublicKeyToken=null")
							{
								// FEDoctor 1.14.5485.49435 ...so we fallback to 1.12.4272.25027 and hope that is close enough :/
								replaceWith = "OBCLMain, Version=1.12.4272.25027, Culture=neutral, PublicKeyToken=null";
								OBLogger.WriteOBLog("DLLIndex", "Special Version Mapping: OBCLMain.dll " + assemblyName + " -> " + replaceWith, 0);
							}


						return replaceWith;
					}

				private Assembly? AssemblyResolveWithDLLIndexer(ResolveEventArgs args)
					{
						Assembly? assembly = null;

						// Saved so the finally block can restore the shared logger path even when
						// a lookup throws.
						string originalLoggerPath = OBLogger.OBLogPath;
						if (args.RequestingAssembly != null)
							{
								string assemblyName = args.Name;
								try
									{
										// Has an effect only if the current log path contains
										// "OBLog.log"; otherwise logging stays where it was.
										OBLogger.OBLogPath = originalLoggerPath.Replace("OBLog.log", "AssemblyResolve.log");
										// The remapped name is the one used for the cache key, the
										// plugin request and the index lookup.
										assemblyName = ReplaceVersion(assemblyName);
										OBLogger.WriteOBLog("AssemblyResolve", "Looking for cached assembly in LoadedAssemblies list: " + assemblyName, -1);

										// A hit needs an earlier resolution stored under this
										// exact requested name, or a full name equal to it.
										if (this.LoadedAssemblies.ContainsKey(assemblyName))
											{
												OBLogger.WriteOBLog("AssemblyResolve", "Found cached assembly in LoadedAssemblies list: " + assemblyName, -1);
												assembly = this.LoadedAssemblies[assemblyName];
												OBLogger.WriteOBLog("AssemblyResolve", "Found matching cached assembly in LoadedAssemblies list: " + assembly + " (" + assembly.Location + ")", 0);
											}
										// Try all registered AppInfoPlugins.
										if (assembly == null)
											{
												OBLogger.WriteOBLog("AssemblyResolve", "No cached assembly found in LoadedAssemblies list: " + assemblyName, -1);
												// Plugins are consulted only once the framework
												// reports it is initialised; before that the lookup
												// falls straight to the index.
												if (FrameworkManager.IsInitialised)
													{
														// Pairing the requester with the target lets the
														// same target be queried for a different requester
														// while one query is already running.
														string key = args.RequestingAssembly.FullName + ":" + assemblyName;

														if (!AssembliesAlreadyBeingQueriedInAppInfo.Contains(key))
															{
																OBLogger.WriteOBLog("AssemblyResolve", "Requesting from AppInfoPlugins: " + key, -1);
																AssembliesAlreadyBeingQueriedInAppInfo.Add(key);
																// The first plugin that returns Success with an
																// Assembly wins; a Success carrying any other value
																// lets the loop continue.
																foreach (IDSPlugin plugin in FrameworkManager.ApplicationInformationPluginManager!.OrderedPlugins)
																	{
																		// Have to avoid infinitely looping back through whomever called us.
																		if (plugin.GetType().Assembly.FullName != args.RequestingAssembly.FullName)
																			{
																				IDSPluginAction action = plugin.CreateAction("AssemblyResolve");
																				action.SetActionDataValue("TargetAssemblyName", assemblyName);
																				action.SetActionDataValue("RequestingAssembly", args.RequestingAssembly);
																				IDSPluginActionResponse response = plugin.PerformAction(action);
																				if (response.Result == ActionResult.Success)
																					{
																						assembly = response.GetResponseDataValue("MatchingAssembly") as Assembly;
																						if (assembly != null)
																							{
																								OBLogger.WriteOBLog("AssemblyResolve", "AppInfoPlugin " + plugin.Name + " Returned assembly: " + assembly.GetName() + " (" + assembly.Location + ") -- requested by: " + args.RequestingAssembly, 0);
																								break;
																							}
																					}
																			}
																	}
																AssembliesAlreadyBeingQueriedInAppInfo.Remove(key);
															}
														else
															{
																OBLogger.WriteOBLog("AssemblyResolve", "Skipping AppInfoRequest - Already being requested from AppInfoPlugins: " + key, -1);
															}
													}
											}

										if (assembly == null)
											{
												OBLogger.WriteOBLog("AssemblyResolve", "Still no assembly found: " + assemblyName, -1);
												// Null when CreateDllIndex never ran or Shutdown has
												// run; then only the log line below happens and the
												// result stays null.
												if (IndexManager != null)
													{
														DllIndex? dllIndex = IndexManager.DllIndexer;
														if (dllIndex != null)
															{
																OBLogger.WriteOBLog("AssemblyResolve", "Trying with DLLIndexer", -1);
																string simpleName = GetDllName(assemblyName);
																string requestedVersion = System.Text.RegularExpressions.Regex.Match(assemblyName, @"Version=([0-9\.]+),").Groups[1].Value;

																// The requester's folder goes to the index as a
																// location hint, and isPreferred reports whether the
																// match came from such a location.
																string requestingAssemblyFolderPath = args.RequestingAssembly.Location;
																requestingAssemblyFolderPath = Path.GetDirectoryName(requestingAssemblyFolderPath);

																bool isPreferred;
																string assemblyFilename = dllIndex.GetFileName(simpleName + ".dll", requestedVersion, requestingAssemblyFolderPath, out isPreferred);
																if(string.IsNullOrEmpty(assemblyFilename))
																	{
																		OBLogger.WriteOBLog("DLL Indexer", "DLLIndexer could not find file to match requirements: " + simpleName + " (" + requestedVersion + ")", 0);
																	}


																try
																	{
																		if (!string.IsNullOrEmpty(assemblyFilename))
																			{
																				OBLogger.WriteOBLog("DLL Indexer", "Loading: " + assemblyFilename + " -- looking for: " + assemblyName + " -- requested by: " + args.RequestingAssembly, 0);

																				assembly = Assembly.LoadFile(assemblyFilename);
																			}
																		else
																			{
																				OBLogger.WriteOBLog("DLL Indexer", "No file found -- looking for: " + assemblyName + " -- requested by: " + args.RequestingAssembly + " -- Found in preferred location: " + isPreferred.ToString(), 0);
																			}
																	}
																catch (FileNotFoundException fnfex)
																	{
																		OBLogger.WriteOBLog("Dll Indexer AssemblyResolve Error", "File not found: " + fnfex.FileName + " (DLL Indexer returned filename: " + assemblyFilename + ")", 2);
																		// The rethrow, like the NullReferenceException
																		// below, lands in the outer catch, which logs it, so
																		// the handler still returns null.
																		throw;
																	}
															}	// End null DLLIndexer
														else
															{
																throw new NullReferenceException("DLLIndex not available");
															}
													}	// End indexManager or indexer is null
												else
													{
														OBLogger.WriteOBLog("DLL Indexer", "DLL Index Manager is not running (maybe it was shutdown?)", 1);
													}
											}	// End resolvedAssembly == null at beginning

										if (assembly != null)
											{
												// Caching under both the real full name and the
												// requested name lets a later request for either
												// string hit the cache at the top.
												this.LoadedAssemblies[assembly.FullName!] = assembly;
												this.LoadedAssemblies[assemblyName] = assembly;       // Only stores last version
											}

									}	// End Try
								catch (Exception ex)
									{
										OBLogger.WriteOBLog("Exception in CurrentDomain_AssemblyResolve", "Using DLL Indexer: " + ex.Message + " (Trying to load: " + assemblyName + "  requesting assembly: " + args.RequestingAssembly, 2);
									}
								finally
									{
										OBLogger.OBLogPath = originalLoggerPath;
									}
							}	// End requestingAssembly not null

						return assembly;

					}

				/// <summary>
				/// Unlike the index strategy, this path passes args.Name on unchanged and never
				/// applies the version remapping.
				/// </summary>
				private Assembly? AssemblyResolveWithoutDLLIndexer(ResolveEventArgs args)
					{
						Assembly? assembly = null;

						string originalLoggerPath = OBLogger.OBLogPath;
						if (args.RequestingAssembly != null)
							{
								try
									{
										OBLogger.OBLogPath = originalLoggerPath.Replace("OBLog.log", "AssemblyResolve.log");
										OBLogger.WriteOBLog("AssemblyResolve", "Resolving: " + args.Name + " - requested by: " + args.RequestingAssembly + " (" + args.RequestingAssembly.Location + ")", 0);

										// Parsing normalises the display name, so the cache key
										// does not depend on how the request string was formatted.
										AssemblyName assemblyName = new AssemblyName(args.Name);
										string cacheKey = args.RequestingAssembly.FullName + ":" + assemblyName.FullName;
										// Any earlier outcome for this requester and target,
										// including null, is returned without searching again.
										if (AttemptedAssemblies.ContainsKey(cacheKey))
											{
												assembly = AttemptedAssemblies[cacheKey];
												if (assembly != null)
													{
														OBLogger.WriteOBLog("AssemblyResolve", "Found matching cached assembly in AttemptedAssemblies list: " + cacheKey + " (" + assembly.Location + ")", 0);
													}
												else
													{
														OBLogger.WriteOBLog("AssemblyResolve", "Found null value cached in AttemptedAssemblies list: " + cacheKey, 0);
													}
											}
										else
											{
												if (this.LoadedAssemblies.ContainsKey(assemblyName.FullName))
													{
														assembly = this.LoadedAssemblies[assemblyName.FullName];
														OBLogger.WriteOBLog("AssemblyResolve", "Found matching cached assembly in LoadedAssemblies list: " + assembly + " (" + assembly.Location + ")", 0);
													}
												if (assembly == null)
													{
														// The temporary domain isolates the reflection-only
														// scans, so the DLLs inspected there are released
														// when it is unloaded below.
														AppDomain tempDomain = AppDomain.CreateDomain("TempReflectionDomain");
														// Here the in-progress check is part of the
														// condition, so a re-entrant request skips the
														// plugins silently and goes straight to the
														// directory search.
														if (FrameworkManager.IsInitialised && !AssembliesAlreadyBeingQueriedInAppInfo.Contains(cacheKey))
															{
																AssembliesAlreadyBeingQueriedInAppInfo.Add(cacheKey);
																foreach (IDSPlugin plugin in FrameworkManager.ApplicationInformationPluginManager!.OrderedPlugins)
																	{
																		// Have to avoid infinitely looping back through whomever called us.
																		if (plugin.GetType().Assembly.FullName != args.RequestingAssembly.FullName)
																			{
																				IDSPluginAction action = plugin.CreateAction("AssemblyResolve");
																				action.SetActionDataValue("TargetAssemblyName", args.Name);
																				action.SetActionDataValue("RequestingAssembly", args.RequestingAssembly);
																				IDSPluginActionResponse response = plugin.PerformAction(action);
																				if (response.Result == ActionResult.Success)
																					{
																						assembly = response.GetResponseDataValue("MatchingAssembly") as Assembly;
																						if (assembly != null)
																							{
																								OBLogger.WriteOBLog("AssemblyResolve", "AppInfoPlugin " + plugin.Name + " Returned assembly: " + assembly.GetName() + "(" + assembly.Location + ")", 0);
																								break;
																							}
																					}
																			}
																	}
																AssembliesAlreadyBeingQueriedInAppInfo.Remove(cacheKey);
															}
														// If the plugin target didn't give us something,
														// let's try to find our own.
														if (assembly == null)
															{
																// The requester's own directory is searched first;
																// the entry assembly's directory is tried only if
																// that finds nothing.
																string resolverDirectory = Path.GetDirectoryName(args.RequestingAssembly.Location)!;
																assembly = SearchPathForAssembly(assemblyName, assembly, tempDomain, resolverDirectory);
															}

														if (assembly == null)
															{
																string targetDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly()!.Location)!;
																assembly = SearchPathForAssembly(assemblyName, assembly, tempDomain, targetDirectory);
															}

														if (assembly != null)
															{
																OBLogger.WriteOBLog("AssemblyResolve", "Returning assembly: " + assembly + " (" + assembly.Location + ")", 0);
															}

														AppDomain.Unload(tempDomain);
													}
											}

										// Stored even when null, so an identical later request
										// returns at once from the check above.
										AttemptedAssemblies![cacheKey] = assembly;		// Only store the most recent match info

										if (assembly != null)
											{
												this.LoadedAssemblies[assembly.FullName!] = assembly;
											}
									}
								catch (Exception ex)
									{
										OBLogger.WriteOBLog("Exception in CurrentDomain_AssemblyResolve", "Not using DLL Indexer: " + ex.Message + " (Trying to load: " + args.Name + "  requesting assembly: " + args.RequestingAssembly, 2);
									}
								finally
									{
										OBLogger.OBLogPath = originalLoggerPath;
									}

							}	// End requestingAssembly not null

						return assembly;
					}

				/// <summary>
				/// Returns the text before the first comma, trimmed. The regex fallback runs only
				/// when splitting yields no parts, i.e. an empty or all-comma string, and then
				/// matches nothing and returns an empty string.
				/// </summary>
				private static string GetDllName(string argName)
					{
						string simpleName;

						string[] argumentParts = argName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						if (argumentParts != null && argumentParts.Length > 0)
							{
								simpleName = argumentParts[0].Trim();
							}
						else
							{
								simpleName = System.Text.RegularExpressions.Regex.Match(argName, "([A-Za-z0-9\\.]+),").Groups[1].Value;
							}

						return simpleName;
					}

				/// <summary>
				/// Passes its inputs to the temporary domain through SetData, runs LoaderCallback
				/// there and reads the results back. If the found file's full name is already
				/// cached, the cached instance is returned instead of loading the file again;
				/// otherwise the file is loaded into the current domain. When nothing is found the
				/// incoming returnAssembly is returned, and callers pass null.
				/// </summary>
				private Assembly? SearchPathForAssembly(AssemblyName targetAssemblyName, Assembly? returnAssembly, AppDomain tempDomain, string targetPath)
					{
						tempDomain.SetData("Path", targetPath);
						tempDomain.SetData("TargetAssemblyName", targetAssemblyName.Name);
						tempDomain.SetData("UnloadableDlls", this.unloadableDLLs);

						OBLogger.WriteOBLog("LoaderCallback", "Looking for " + targetAssemblyName.Name + " in " + targetPath, 0);
						tempDomain.DoCallBack(new CrossAppDomainDelegate(LoaderCallback));

						string? filename = tempDomain.GetData("AssemblyFilename") as string;
						string? fullName = tempDomain.GetData("FoundAssemblyFullName") as string;
						bool foundPerfectName = false;
						// A match by simple name can have a different version, so the cache is
						// checked with the found file's own full name, not the requested one.
						if (!string.IsNullOrEmpty(fullName) && this.LoadedAssemblies.ContainsKey(fullName))
							{
								returnAssembly = this.LoadedAssemblies[fullName];
								if (returnAssembly != null)
									{
										foundPerfectName = true;
										OBLogger.WriteOBLog("AssemblyResolve", "Found assembly with same simple name.  Then found assembly with same full name as THAT one in the cache, so returning that version: " + returnAssembly.GetName() + " (" + returnAssembly.Location + ") -- The original 'simple name' matching version found was: " + fullName + " (" + filename + ")", 0);
									}
							}

						if (!foundPerfectName)
							{
								if (!string.IsNullOrEmpty(filename))
									{
										// A load failure here throws out to the caller's catch,
										// which logs it and returns null.
										returnAssembly = Assembly.LoadFile(filename);
										OBLogger.WriteOBLog("AssemblyResolve", "Assembly.LoadFile: " + returnAssembly.GetName() + " (" + filename + ")", 0);
									}
							}

						string? newUnloadableDLLs = tempDomain.GetData("NewUnloadableDlls") as string;
						// Entries already end in CRLF, so appending keeps the list in the form
						// LoaderCallback checks.
						if (!string.IsNullOrEmpty(newUnloadableDLLs))
							{
								OBLogger.WriteOBLog("AssemblyResolve", "New non-loadable DLLs Reported: " + newUnloadableDLLs.Replace(Environment.NewLine, " / "), 0);
								this.unloadableDLLs += newUnloadableDLLs;
							}

						return returnAssembly;
					}

				/// <summary>
				/// Runs inside the temporary domain and exchanges all data through that domain's
				/// SetData and GetData, because the delegate executes in the other domain. It
				/// reflection-only loads each top-level DLL in the directory and stops at the first
				/// one whose simple name equals the target, using a case-sensitive comparison and
				/// taking the order GetFiles returns. Files that throw while loading are reported
				/// back so later scans skip them.
				/// </summary>
				private static void LoaderCallback()
					{
						string path = AppDomain.CurrentDomain.GetData("Path") as string;
						string targetAssemblyName = (string)(AppDomain.CurrentDomain.GetData("TargetAssemblyName") as string);
						string knownUnloadableDlls = AppDomain.CurrentDomain.GetData("UnloadableDlls") as string;
						if (knownUnloadableDlls == null)
							knownUnloadableDlls = "";
						string newUnloadableDlls = "";
						// Reset first so that a scan with no match reads back an empty filename.
						AppDomain.CurrentDomain.SetData("AssemblyFilename", (object)"");
						foreach (FileInfo file in new DirectoryInfo(path).GetFiles("*.dll", SearchOption.TopDirectoryOnly))
							{
								string fullName = file.FullName;
								// A substring test on the path plus CRLF; the terminator prevents
								// one path from matching a longer path that starts with it.
								if (!knownUnloadableDlls.Contains(fullName + "\r\n"))
									{
										try
											{
												Assembly assembly = Assembly.ReflectionOnlyLoadFrom(fullName);
												if (assembly.GetName().Name == targetAssemblyName)
													{
														AppDomain.CurrentDomain.SetData("AssemblyFilename", (object)fullName);
														AppDomain.CurrentDomain.SetData("FoundAssemblyFullName", (object)assembly.GetName().FullName);
														break;
													}
											}
										catch (Exception)
											{
												newUnloadableDlls = newUnloadableDlls + fullName + "\r\n";
											}
									}
							}
						// Always set, and empty when no file failed, which the caller treats as
						// nothing new.
						AppDomain.CurrentDomain.SetData("NewUnloadableDlls", (object)newUnloadableDlls);
					}

				/// <summary>
				/// Picks the alternative root in steps: the default derived from OBRootDir,
				/// overridden by the "LegacyOBRootPath" machine setting, then by
				/// "AlternativeOBRootPath", each falling back to the previous value. An empty
				/// result means no alternative root, and the indexer is started straight after it
				/// is created.
				/// </summary>
				public void CreateDllIndex(ApplicationSettings appSettings, IList<string>? explicitDirectoriesToIncludeFromRoot = null)
					{
						DirectoryInfo? alternativeOBRootDir = null;
						string? defaultAlternativeOBRootPath = GetDefaultAlternativeOBRootDir(OBRootDir);
						string OBRootDirString = appSettings.GetMachineSetting("LegacyOBRootPath", defaultAlternativeOBRootPath);
						OBRootDirString = appSettings.GetMachineSetting("AlternativeOBRootPath", OBRootDirString);
						if (!string.IsNullOrEmpty(OBRootDirString))
							{
								alternativeOBRootDir = new DirectoryInfo(OBRootDirString);
							}

						IndexManager = new DllIndexManager(appSettings, OBRootDir, alternativeOBRootDir, explicitDirectoriesToIncludeFromRoot);
						OBLogger.WriteOBLog("DLL Indexer", "Starting indexer", 0);
						IndexManager.StartIndexer();
					}

				/// <summary>
				/// Swaps the capitalisation of the root folder's name between two spellings, with
				/// or without the " Beta" suffix, keeping the same parent; any other name, or a
				/// root with no parent, gives null.
				/// </summary>
				private string? GetDefaultAlternativeOBRootDir(DirectoryInfo? obRootPath)
					{
						string? alternativeDirName = null;
						if (obRootPath != null && obRootPath.Parent != null)
							{
								if (obRootPath.Name == "Evvodor Beta")
									{
										alternativeDirName = Path.Combine(obRootPath.Parent.FullName, "EvvoDor Beta");
									}
								else if (obRootPath.Name == "Evvodor")
									{
										alternativeDirName = Path.Combine(obRootPath.Parent.FullName, "EvvoDor");
									}
								else if (obRootPath.Name == "EvvoDor Beta")
									{
										alternativeDirName = Path.Combine(obRootPath.Parent.FullName, "Evvodor Beta");
									}
								else if (obRootPath.Name == "EvvoDor")
									{
										alternativeDirName = Path.Combine(obRootPath.Parent.FullName, "Evvodor");
									}
							}

						return alternativeDirName;
					}

				/// <summary>
				/// Reads "UseDLLIndexer" from "DSFrameworkManager.config", defaulting to true, and
				/// builds the index only when it is enabled; OBRootDir and
				/// ExplicitDirectoriesToIncludeFromRoot should be set before this call.
				/// </summary>
				public void Initialise()
					{
						ApplicationSettings appSettings = new ApplicationSettings("DSFrameworkManager.config");
						this.UseDllIndexer = appSettings.GetMachineSettingBoolean("UseDLLIndexer", true);
						if (this.UseDllIndexer)
							{
								CreateDllIndex(appSettings, this.ExplicitDirectoriesToIncludeFromRoot);
							}
					}

				/// <summary>
				/// Leaves UseDllIndexer unchanged, so later requests still take the index strategy,
				/// log that the manager is not running and return only cached or plugin results;
				/// calling it again does nothing.
				/// </summary>
				public void Shutdown()
					{
						if (IndexManager != null)
							{
								IndexManager.DeleteIndexfile();
								IndexManager.StopIndexer();
								IndexManager = null;
								OBLogger.WriteOBLog("DLL Indexer", "Shutting down", 0);
							}
					}
			}


	}
