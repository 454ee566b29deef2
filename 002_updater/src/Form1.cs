using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace updater
{
    public partial class Form1 : Form
    {
        private string pach;
        private bool copy;
        private int error; //коллчество ошибок подключения к серверу
        private int nom;  //номер сервера из UrlServers
        private bool start_path_select;
        public delegate void UIThenderMetod(); //интерфейс для показа и скрытия формы без параметров
        public delegate void UIThenderMetodMesage(string mesage); //интерфейс для метода публикации сообщений на форме
        private string title = "Проверка обновлений";
        List<string> UrlServers = new List<string> { "https://download.updates.example" };//адреса серверов загрузки

        WebClient wc = new WebClient();

        public Form1()
        {
            InitializeComponent();
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                await FormLoad();
            }
            catch(Exception er)
            {
                await AddLog.InsertAsync(er.Message);
                // The error count is shared with DownloadFile, so failures in either place count
                // toward the same limit of five.
                nom = (nom + 1) % UrlServers.Count; //следующий сервер, после последнего снова первый
                error++;
                if (error < 5)
                {
                    await FormLoad();
                }
                else
                {
                    Application.Exit();
                }
            }
        }

        private async Task FormLoad()
        {
            string ver = await GetProgramVersion();
            Text = title + " v." + ver; //выводим версию обновления на форму с заголовком окна
            await Task.Delay(1000);
            // StartPath runs only once, so a retry after an error does not show the folder dialog
            // again.
            await StartPath(); // метод поиска пути к папке файлов
            await ActionInvokeSet(Status_Invoke, "Загрузка списка файлов");
            await AddLog.InsertAsync("Connect " + UrlServers[nom]);
            string xmlPach = Path.Combine(pach, "updatelistfiles.xml");// путь с именем = где лежит закачанный файл с XML с списком файлов
            //скачиваем список файлов для текущей версии обновлятора
            await DownloadFile("/download/UpdateCheck3/" + ver+"/listfiles.xml", xmlPach); 
            XmlSerializer formatter = new XmlSerializer(typeof(Catalog));
            Catalog progData;
            // An empty or malformed list file makes Deserialize throw, which goes to the retry in
            // Form1_Load.
            using (FileStream fs = new FileStream(xmlPach, FileMode.OpenOrCreate))
            {
                //читаем xml файл и получаем список файлов и их контрольные суммы на сервере
                progData = (Catalog)formatter.Deserialize(fs);
            }
            Catalog downloadList = new Catalog(); // сдесь храняться файлы подлежащие обновлению
            int i = 1;
            foreach (PachList pachList in progData.Paches) // прогоняем полученный список по 1му файлу
            {
                await ActionInvokeSet(Status_Invoke, "Сравнение файлов:" + i + "/" + progData.Paches.Count);
                //новая система проверки файлов, через метод рассчитывающий контрольную сумму, сравнивающий контрольную сумму с контрольными суммами файлов на сервере.
                if (!IsInsideFolder(pach, Path.Combine(pach, pachList.Pach)))
                {
                    await AddLog.InsertAsync("Skip " + pachList.Pach);
                }
                else if (!CalculateMD5(Path.Combine(pach, pachList.Pach)).Equals(pachList.Hesh))
                {
                    downloadList.Paches.Add(new PachList() { Pach = pachList.Pach }); //заносим в список файл который нужно загрузить
                }
                i++;
            }
            //*******************************************************************
            Process[] proc = Process.GetProcessesByName("Update_check3"); //убиваем процеесс вызывающий загрузку. бывают зависания
            foreach (Process myProcess in proc)
            {
                try
                {
                    // The process is asked to close first and killed one second later. Errors,
                    // such as the process having already exited, are ignored.
                    myProcess.CloseMainWindow();
                    await Task.Delay(1000);
                    myProcess.Kill();
                }
                catch { }
            }
            //*******************************************************************
            i = 1;
            foreach (PachList pachList in downloadList.Paches) // проходим по списку загрузки
            {
                await ActionInvokeSet(Status_Invoke, "Загрузка файлов:" + i + "/" + downloadList.Paches.Count);
                // updater_ch3.exe is never downloaded. It only arrives by copying this executable
                // below.
                if (pachList.Pach != "updater_ch3.exe") 
                {
                   await DownloadFile("/download/UpdateCheck3/" + ver + "/" + pachList.Pach, Path.Combine(pach, pachList.Pach));
                }
                i++;
            }
            //*******************************************************************
            try
            {
                // copy is set only when the user picked a folder in StartPath.
                if (copy)
                {
                    System.IO.File.Copy(Application.ExecutablePath, Path.Combine(pach, "updater_ch3.exe"), true);
                }
            }
            catch { }

            Process process = new Process();
            process.StartInfo.FileName = Path.Combine(pach, "Update_check3.exe"); //имя запускаемого файла
            process.Start();
            Application.Exit();
        }



        public static async Task<string> GetProgramVersion(int razriad=100)
        {
            Version currentVersion = Assembly.GetEntryAssembly().GetName().Version;
            return await Task.FromResult((currentVersion.Major * (razriad * razriad * razriad) + currentVersion.Minor * (razriad * razriad) + currentVersion.Build * razriad + currentVersion.Revision).ToString());
        }

        private void download_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                progressBar1.Value = e.ProgressPercentage; //  прогресс бар показывает прогресс загрузки!!!!!
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every download uses the same temp.temp, so downloads must run one at a time, as the
        /// awaited loops do.
        /// </summary>
        private async Task DownloadFile(string url, string pach) //скачиваем во временную папку, затем копируем файл в папку назначения.
        //эти действия позволяют избежать  зависания процесса обновления в случае сбоя соединения с интернетом
        { 
            try
            {
                string pah_temp = Path.Combine(System.Windows.Forms.Application.StartupPath, "temp"); //находим текущую папку путь в папку 
                string temp_path = Path.Combine(pah_temp, "temp.temp");   //получаем путь к файлу временному с расширение временного    
                if (!Directory.Exists(pah_temp)) //если путь к временной папке не содержит такого каталога - создаем
                {
                    Directory.CreateDirectory(pah_temp);
                }
                wc.DownloadProgressChanged += download_ProgressChanged; //подписываемся на прогресс загрузки
                // List entries may use backslashes, but URLs need forward slashes.
                url = url.Replace('\\', '/'); //автоподстановка правильных слэшей
                await AddLog.InsertAsync("DownloadFile " + UrlServers[nom] + url + " \r Path:" + temp_path);
                // загружаем во времянку.
                await wc.DownloadFileTaskAsync(UrlServers[nom] + url, temp_path); //всегда сохраняем во временную папку
                wc.Dispose();
                // Nested entries such as "a\b.dll" need their subfolder created before the copy.
                string pach_papka = Directory.GetParent(pach).FullName; //получаем путь к папке назначения
                if (!Directory.Exists(pach_papka))//если папки назначения нет то создаем
                {
                    Directory.CreateDirectory(pach_papka);
                }
                File.Copy(temp_path, pach, true); //перемещение с временной папки на папку назначения
                File.Delete(temp_path); //удаление временного файла с временной папки
            }
            catch (Exception er)
            {
                if (er.InnerException != null)
                {
                    await AddLog.InsertAsync("Error " + er.Message + er.InnerException.Message);
                }
                else
                {
                    await AddLog.InsertAsync("Error " + er.Message);
                }
                wc.Dispose();
                error++;
                // Each retry moves to the next server. The warning appears only when the list
                // wraps to the first server, and the fifth error ends the process.
                if (error < 5)
                {
                    nom++;
                    if (nom > UrlServers.Count - 1)
                    {
                        nom = 0;
                        MessageBox.Show(er.Message, "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    await AddLog.InsertAsync("Connect " + UrlServers[nom] + url);
                    await DownloadFile(url, pach); //новое направление на загрузку файла с нового сервера
                }
                else
                {
                    Environment.Exit(Environment.ExitCode);
                }
            }
        }

        private async Task StartPath()
        {
            if (!start_path_select)
            {
                try
                {
                    pach = System.Windows.Forms.Application.StartupPath; //путь к папке программы
                    // If the dialog is cancelled, pach stays the startup folder and copy stays
                    // false.
                    if (!File.Exists(Path.Combine(pach, "Update_check3.exe"))) // если запускаемого файла Update_check3.exe нет, то отобразится диалог выбора пути куда будет скопирован текущий запускаемый файл
                    {
                        folderBrowserDialog1.SelectedPath = pach;
                        if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                        {
                            pach = folderBrowserDialog1.SelectedPath;
                            copy = true;
                        }
                    }
                    start_path_select = true;
                }
                catch
                {
                    MessageBox.Show("Не удается указать путь установки Update_check3.exe", "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Environment.Exit(Environment.ExitCode);
                }
            }
            await Task.CompletedTask;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The trailing separator keeps "C:\app" from matching "C:\app2\x". The comparison
            // ignores case, as Windows paths do.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static string CalculateMD5(string filename)
        {
            if (File.Exists(filename))
            {
                //добавляю высчитывание контрольных сумм файлов по списку
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        // Gives 32 lowercase hex characters with no dashes, the same form as Hesh.
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                    }
                }
            }
            return "";
        }

        

        /// <summary>
        /// Form controls may only be touched on the UI thread, so other threads go through Invoke.
        /// Any failure ends the process.
        /// </summary>
        public async Task ActionInvokeSet(UIThenderMetodMesage metod, string mesage)// интерфейс  доступа к компонентам формы.
        {
            try
            {
                Action ui = delegate { metod(mesage); };
                if (InvokeRequired)
                {
                    Invoke(ui);
                }
                else ui(); //если вызов из потока формы, выполняем напрямую
            }
            catch (Exception er)
            {
                string method = MethodBase.GetCurrentMethod().Name;
                MessageBox.Show("Error " + method + ":" + er.Message, "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Environment.Exit(Environment.ExitCode);
            }
            await Task.CompletedTask;
        }

        public void Show_Invoke() { Show(); }
        public void Hide_Invoke() { Hide(); }

        public void Status_Invoke(string mes)
        {
            label1.Text = mes;
            // Refresh repaints at once, since the hashing loop keeps the UI thread busy between
            // awaits.
            label1.Refresh();
        }
    }
}
