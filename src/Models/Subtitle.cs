/*
 * Parses a local .ass or .srt subtitle file into a time-ordered list of sentences, with empty
 * filler sentences between cues, and looks up the text to show at a given playback time. Download
 * saves a remote subtitle into the app's local Subtitles folder and then parses it through
 * LoadLocalData, which also sets up SubSentences for GetTextForTime. A settings-backed dictionary
 * maps video paths to subtitle paths, so GetCacheSubtitle can build and parse a Subtitle for a
 * video seen before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;

namespace PerfectTube.Models
{
    public class Subtitle
    {
        /// <summary>
        /// One timed cue; filler sentences created between cues have a null Content.
        /// </summary>
        public class Sentence
        {
            public TimeSpan Begin;
            public TimeSpan End;
            public string Content;

            public override string ToString()
            {
                return $"{Begin}-{End}:{Content}";
            }
        }

        public int LanguageCode { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string Comment { get; set; }
        public string Link { get; set; }
        public string LocalPath { get; set; }

        /// <summary>
        /// Null until LoadLocalData succeeds, and reset to null when it fails; GetTextForTime reads
        /// a null list as "no subtitle loaded".
        /// </summary>
        public List<Sentence> SubSentences;

        public override string ToString()
        {
            return $"{Language} {Name}";
        }

        /// <summary>
        /// Maps the ASS Format column names to their field positions. It is filled only once per
        /// instance and is not cleared by later loads.
        /// </summary>
        Dictionary<string, int> KeyToPosition = new Dictionary<string, int>();

        /// <summary>
        /// Reads the whole file, splits it on '\n' and chooses a parser by extension. Any failure,
        /// including an unsupported extension, clears SubSentences and is rethrown to the caller.
        /// </summary>
        public async Task LoadLocalData()
        {
            try
            {
                var file = await StorageFile.GetFileFromPathAsync(LocalPath);
                using var reader = new StreamReader(await file.OpenStreamForReadAsync());
                string[] lines = (await reader.ReadToEndAsync()).Split('\n');
                if (LocalPath.ToLower().EndsWith(".ass"))
                {
                    SubSentences = new List<Sentence>();

                    // Lines before the [Events] section are skipped.
                    bool begin = false;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (lines[i].Trim() == "[Events]")
                        {
                            begin = true;
                            continue;
                        }
                        if (!begin) continue;

                        string[] fields = lines[i].Trim().Split(',');
                        // The first line after [Events] that has Start, End and Text columns is
                        // taken as the header. For "Format: Layer, Start, End, Style, Text" the
                        // first column becomes "Format: Layer", and Start=1, End=2, Text=4.
                        if (KeyToPosition.Count == 0)
                        {
                            var columns = fields.Select(x => x.Trim()).ToList();
                            if (columns.Contains("Start") && columns.Contains("End") && columns.Contains("Text"))
                            {
                                KeyToPosition.Clear();
                                for (int j = 0; j < columns.Count; j++)
                                {
                                    KeyToPosition[columns[j]] = j;
                                }
                                continue;
                            }
                        }

                        // A line counts as a cue only once a header with at least three columns is
                        // known and the line has at least as many comma fields.
                        if (fields.Length >= KeyToPosition.Count && KeyToPosition.Count >= 3)
                        {
                            Sentence current = new Sentence();
                            current.Begin = TimeSpan.Parse(fields[KeyToPosition["Start"]].Replace(",", "."));
                            current.End = TimeSpan.Parse(fields[KeyToPosition["End"]].Replace(",", "."));
                            // Text is the last ASS column and may itself contain commas, so every
                            // field from Text onward is joined back with commas. \N marks a line
                            // break.
                            current.Content = string.Join(",", fields.Skip(KeyToPosition["Text"])).Replace(@"\N", "\n");
                            // Before each cue after the first, a filler sentence covering the gap
                            // since the previous cue's end is added, so the list covers time
                            // without holes.
                            if (SubSentences.Count > 0)
                            {
                                Sentence last = SubSentences.Last();
                                SubSentences.Add(new Sentence() { Begin = last.End, End = current.Begin });
                            }

                            SubSentences.Add(current);
                        }

                    }
                     
                }
                else if (LocalPath.ToLower().EndsWith(".srt"))
                {
                    SubSentences = new List<Sentence>();

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];
                        if (line.Contains("-->"))
                        {
                            // The "-->" arrow survives this split, so a line like "00:00:01,000
                            // --> 00:00:04,000" yields start, arrow and end. The comma before the
                            // milliseconds is changed to a dot so TimeSpan.Parse accepts it.
                            string[] parts = line.Split(new string[] { "--->", " " }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length == 3)
                            {
                                Sentence current = new Sentence();
                                current.Begin = TimeSpan.Parse(parts[0].Replace(",", "."));
                                current.End = TimeSpan.Parse(parts[2].Replace(",", "."));
                                // Text lines after the timing line are collected up to and
                                // including the first blank line, with a limit of 99 lines.
                                for (int j = 1; j < 100 && i + j < lines.Length; j++)
                                {
                                    current.Content += lines[i + j] + "\n";
                                    if (String.IsNullOrWhiteSpace(lines[i + j])) break;
                                }
                                current.Content = current.Content?.Trim();
                               
                                  
                                if (SubSentences.Count > 0)
                                {
                                    Sentence last = SubSentences.Last();
                                    SubSentences.Add(new Sentence() { Begin = last.End, End = current.Begin });
                                }

                                SubSentences.Add(current);
                            }
                        }
                    }
                }
                else throw new FormatException("Not supported this subtitle format " + Path.GetExtension(LocalPath));
            }
            catch (Exception)
            {
                SubSentences = null;
                throw;
            }
        }

        /// <summary>
        /// Any failure, whether network, file or parse, is swallowed, so callers must check
        /// SubSentences or LocalPath afterwards.
        /// </summary>
        public async Task Download()
        {
            try
            {
                using HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Windows; U; Windows NT 6.1; en-US; rv:1.9.2.2) Gecko/20100316 Firefox/3.6.2");
                using Stream stream = (await client.GetInputStreamAsync(new Uri(Link))).AsStreamForRead();

                StorageFolder folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("Subtitles", CreationCollisionOption.OpenIfExists);

                // The file name is the helper's MD5 string of the link, plus .ass when the URL
                // path ends in .ass and .srt otherwise. The same link overwrites its earlier file.
                StorageFile file = await folder.CreateFileAsync(Helpers.MD5.GetMd5String(Link) + (new Uri(Link).AbsolutePath.ToLower().EndsWith(".ass") ? ".ass" : ".srt"), CreationCollisionOption.ReplaceExisting);
                using var writeStream = await file.OpenStreamForWriteAsync();
                await stream.CopyToAsync(writeStream);
                await writeStream.FlushAsync();
                writeStream.Dispose();
                stream.Dispose();

                // The created name carries the extension chosen above, so one of these branches
                // sets LocalPath and parses the saved file.
                if (file.Name.ToLower().Contains(".srt"))
                {
                    LocalPath = file.Path;
                    await LoadLocalData();
                }
                if (file.Name.ToLower().Contains(".ass"))
                {
                    LocalPath = file.Path;
                    await LoadLocalData();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns null when nothing is loaded, the cue's Content when time falls inside one, and
        /// "" when no sentence contains time or an error occurs. A filler sentence returns null.
        /// </summary>
        public string GetTextForTime(TimeSpan time)
        {
            try
            {
                if (SubSentences == null)
                    return null;
                Sentence s = new Sentence() { Begin = time, End = time };
                // The search compares Begin only, so a non-negative result means time equals a
                // sentence's start.
                var index = SubSentences.BinarySearch(s, new COMP());
                if (index >= 0)
                    return SubSentences[index].Content;
                else
                {
                    // A negative result is the complement of the insertion point; indices from
                    // insertion-2 to insertion+1 are checked for a sentence spanning time. For
                    // starts 0s, 5s and 8s and time 6s, the insertion point is 2, and index 1 (5s)
                    // is checked and matches if its End is at least 6s.
                    index = -index - 1;
                    for (int i = index - 2; i < index + 2; i++)
                    {
                        if (i >= 0 && i < SubSentences.Count && SubSentences[i].Begin <= time && SubSentences[i].End >= time)
                            return SubSentences[i].Content;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Orders sentences by start time alone, which the binary search in GetTextForTime relies
        /// on.
        /// </summary>
        public class COMP : IComparer<Sentence>
        {


            public int Compare(Sentence x, Sentence y)
            {
                return x.Begin.CompareTo(y.Begin);
            }
        }

        /// <summary>
        /// Reads the "subcachepath" map, or starts an empty one if reading fails, sets this video's
        /// entry (replacing any earlier one) and saves the whole map back.
        /// </summary>
        public static async Task CacheSubtitle(string videoPath, string SubPath)
        {
            var SubDictionary = (await Helpers.SettingsUtils.ReadSetting<Dictionary<string, string>>("subcachepath"));
            Dictionary<string, string> SubCache = SubDictionary.Success && SubDictionary.Result != null ? (Dictionary<string, string>)SubDictionary.Result : new Dictionary<string, string>();
            SubCache[videoPath] = SubPath;
            await Helpers.SettingsUtils.SaveSetting("subcachepath", SubCache);
        }
        /// <summary>
        /// Returns null when the video has no entry or when loading the cached file throws.
        /// </summary>
        public static async Task<Subtitle> GetCacheSubtitle(string videoPath)
        {
            var SubDictionary = (await Helpers.SettingsUtils.ReadSetting<Dictionary<string, string>>("subcachepath"));
            Dictionary<string, string> SubCache = SubDictionary.Success && SubDictionary.Result != null ? (Dictionary<string, string>)SubDictionary.Result : new Dictionary<string, string>();
            try
            {
                if (SubCache.ContainsKey(videoPath))
                {
                    Subtitle curSub = new Subtitle();
                    curSub.LocalPath = SubCache[videoPath];
                    await curSub.LoadLocalData();
                    return curSub;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

    }
}
