/*
 * Keeps the player's best rank and best time for each level and derives an overall score and title
 * from them. RankingData holds the per-level arrays side by side, and Advancement is a single
 * shared instance over 30 levels that reads and writes them as XML in a storage container. Storage
 * is set up in steps: SelectDevice asks for a device in the background, LoadRankingData is retried
 * until it returns true and opens the container, and SaveRankingData then writes through that
 * container. Failures during device selection or loading switch storage off instead of throwing.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zennetor;

namespace Lingolu
{
    /// <summary>
    /// Ranking[i] and Time[i] describe the same level; a new instance has rank 0 and time -1, and
    /// -1 marks a level with no recorded time.
    /// </summary>
    public struct RankingData
    {
        public int[] Ranking;
        public float[] Time;
        public int Count;

        public RankingData(int count)
        {
            Ranking=new int[count];
            Time=new float[count];

            Count=count;

            for (int i = 0; i < count; i++)
            {
                Ranking[i] = 0;
                Time[i] = -1;
            }
        }
    }

    public class Advancement : IUserDataAccessor
    {
        /// <summary>
        /// Created once in the static constructor and returned by Instance.
        /// </summary>
        private static readonly Advancement instance;

        // fields

        private const int m_numOfLevels = 30;

        /// <summary>
        /// Name of the XML file that Load, LoadRankingData and SaveRankingData all use.
        /// </summary>
        protected string m_filename = "levelranking.xml";
        /// <summary>
        /// Sized by m_numOfLevels, which also bounds the loops in GetPlayerScore and GetPlayerRank.
        /// </summary>
        protected RankingData m_rankingData=new RankingData(m_numOfLevels);

        // methods

        public static Advancement Instance
        {
            get { return instance; }
        }

        public Advancement()
        {
        }

        static Advancement()
        {
            instance = new Advancement();
        }

        public string Filename { get { return m_filename; } set { m_filename = value; } }
        public RankingData RankingData { get { return m_rankingData; } set { m_rankingData = value; } }

        /// <summary>
        /// Reads through the container passed to SetStorageContainer. A failure to open, including
        /// having no container set, is swallowed and nothing loads; a bad file is reported and the
        /// current rankings stay.
        /// </summary>
        public void Load()
        {
            Stream stream = null;
            try
            {
                stream = m_storageContainer.OpenFile(m_filename, FileMode.Open, FileAccess.Read);
            }
            catch (Exception ex)
            {
            }
            if (stream != null)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RankingData));
                    m_rankingData = (RankingData)serializer.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    ErrorHandler.Report(ex.Message);
                    return;
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        public void Save()
        {
        }

        private bool m_disableStorage;
        /// <summary>
        /// Inverse of m_disableStorage: setting it to false turns off loading and saving.
        /// </summary>
        public bool EnabaleStorage { get { return !m_disableStorage; } set { m_disableStorage = !value; } }

        StorageDevice m_storageDevice;

        /// <summary>
        /// Indexed by a level's rank, 0 to 3.
        /// </summary>
        string[] m_levelRankTitles=new string[] {"None", "C", "B", "A"};
        /// <summary>
        /// Indexed by GetPlayerRank, 0 to 5.
        /// </summary>
        string[] m_playerRankTitles=new string[] {"Rookie","Skillful","Master","Hero","Legend","Almighty"};

        /// <summary>
        /// Does nothing when storage is disabled. It writes through the container given to
        /// SetStorageContainer or opened by LoadRankingData. FileMode.Create replaces any earlier
        /// file, and failures are dropped silently.
        /// </summary>
        public void SaveRankingData()
        {
            if(m_disableStorage) return;

            Stream stream = null;
            try
            {
                stream = m_storageContainer.OpenFile(m_filename, FileMode.Create);
            }
            catch
            {
            }

            if (stream != null)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RankingData));
                    serializer.Serialize(stream, m_rankingData);
                }
                catch (Exception ex)
                {
                    // Serialization errors are dropped; the finally block still closes the stream.
                    return;
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        public void SetNewRanking(int level, int rank, float time)
        {
            // The best time is the smallest: with -1 stored, a time of 42.5 is kept as it is, and
            // a later 50 leaves it at 42.5. The rank keeps the higher value. level must be within
            // 0..29.
            m_rankingData.Time[level] = m_rankingData.Time[level] < 0 ? time : Math.Min(m_rankingData.Time[level], time);
            m_rankingData.Ranking[level] = Math.Max(m_rankingData.Ranking[level], rank);
        }

        public int GetPlayerScore()
        {
            int score = 0;
            for (int i = 0; i < m_numOfLevels; i++)
            {
                // If every rank stays within the 0 to 3 that the title table expects, the score
                // over 30 levels ranges from 0 to 90.
                score += m_rankingData.Ranking[i];
            }
            return score;
        }

        public string GetPlayerRankString()
        {
            return m_playerRankTitles[GetPlayerRank()];
        }

        /// <summary>
        /// Rank is 0 below a score of 20, 1 from 20 and 2 from 40. From 2 it rises one step if
        /// every level has rank at least 1, another if at least 2, and another if at least 3, each
        /// check needing the one before. Example: every level at rank 2 scores 60 and gets rank 4,
        /// Hero.
        /// </summary>
        public int GetPlayerRank()
        {
            int rank = 0;
            bool success = true;

            int score = GetPlayerScore();

            if (score >= 20)
            {
                rank++;
                if (score >= 40)
                {
                    rank++;
                    for (int i = 0; i < m_numOfLevels; i++)
                    {
                        if (m_rankingData.Ranking[i] < 1)
                        {
                            success = false;
                            break;
                        }
                    }

                    if (success)
                    {
                        rank++;

                        for (int i = 0; i < m_numOfLevels; i++)
                        {
                            if (m_rankingData.Ranking[i] < 2)
                            {
                                success = false;
                                break;
                            }
                        }

                        if (success)
                        {
                            rank++;

                            for(int i=0;i<m_numOfLevels;i++)
							{
								if(m_rankingData.Ranking[i]<3)
								{
									success=false;
									break;
								}
							}

							if(success)
							{
								rank++;
							}
                        }
                    }
                }
            }

            return rank;
        }

        public string GetLevelRankString(int level)
        {
            // The stored rank must be within 0..3 to index a title.
            return m_levelRankTitles[m_rankingData.Ranking[level]];
        }

        public void SetStorageDevice(StorageDevice storageDevice)
        {
            m_storageDevice = storageDevice;
        }

        StorageContainer m_storageContainer;

        public void SetStorageContainer(StorageContainer storageContainer)
        {
            m_storageContainer = storageContainer;
        }


        static StorageContainer OpenContainer(StorageDevice storageDevice, string saveGameName)
        {
            // 「Open Container」を非同期で開始
            IAsyncResult asyncResult = storageDevice.BeginOpenContainer(saveGameName, null, null);
            
            // 処理が完了するまでスレッドの実行を待機
            asyncResult.AsyncWaitHandle.WaitOne();
            
            // 非同期処理結果の取得
            StorageContainer storageContainer = storageDevice.EndOpenContainer(asyncResult);
            
            // 非同期処理に使用した待機ハンドルを閉じる
            asyncResult.AsyncWaitHandle.Close();
            return storageContainer;
        }

        /// <summary>
        /// Returns false only when sign-in fails. Otherwise it returns true at once, although the
        /// device arrives later in the selector callback; until then m_storageDevice stays null and
        /// LoadRankingData returns false. A device that already exists skips the selector.
        /// </summary>
        public bool SelectDevice()
        {
            if (m_storageDevice == null)
            {
                bool signIn=PlayerInfo.Instance.SignIn();

                if (signIn)
                {
                    StorageDevice.BeginShowSelector(PlayerInfo.Instance.Index, result =>
                    {
                        try
                        {
                            // Any failure to get a usable device turns storage off, after which
                            // LoadRankingData returns true without loading and SaveRankingData
                            // does nothing.
                            m_storageDevice = StorageDevice.EndShowSelector(result);
                            if (m_storageDevice == null)
                            {
                                m_disableStorage = true;
                            }

                            if(!m_storageDevice.IsConnected)
                            {
                                m_disableStorage = true;
                            }
                        }
                        catch
                        {
                            m_disableStorage = true;
                        }
                    }, null);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false while no connected device is available yet, so the caller can try again.
        /// It returns true once loading is done or storage has been turned off. A missing file (the
        /// first run) loads nothing and keeps storage on; any other open or read failure disables
        /// storage. Either way the in-memory rankings stay as they were.
        /// </summary>
        public bool LoadRankingData()
        {
            StorageContainer container=null;

            if(m_disableStorage) return true;

            if (m_storageDevice == null)
            {
                return false;
            }

            if (!m_storageDevice.IsConnected)
            {
                return false;
            }      

            Stream stream = null;
            // If sign-in fails, no container is opened, nothing loads, and true is still returned.
            if (PlayerInfo.Instance.SignIn())
            {
                try
                {
                    container = OpenContainer(m_storageDevice, "Lingolu");
                    // SaveRankingData writes through the same container.
                    m_storageContainer = container;
                    // The container is kept even when the file is missing, so the first save can
                    // create the file.
                    stream = container.OpenFile(m_filename, FileMode.Open, FileAccess.Read);
                }
                catch (FileNotFoundException)
                {
                }
                catch
                {
                    m_disableStorage = true;
                    return true;
                }
            }

            if (stream != null)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(RankingData));
                    // A successful read replaces the whole in-memory ranking set, arrays included.
                    m_rankingData = (RankingData)serializer.Deserialize(stream);
                }
                catch
                {
                    m_disableStorage = true;
                    return true;
                }
                finally
                {
                    stream.Close();
                }
            }

            return true;
        }

       
    }
}
