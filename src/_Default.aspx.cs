/*
 * Lists the image and media files in the folder of a file the user picks, copies each into the
 * application's File folder, and shows them as a grid of linked thumbnails. Page_Load clears the
 * messages, adds a script that writes the screen size into TextBox1 and TextBox2, and restores the
 * column count into TextBox3 from an encrypted cookie. Button1_Click reads the column count, saves
 * it back to the cookie, sizes cells from the screen width and builds the table. Button2_Click
 * empties the File folder of the same file types.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web.Security;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;


public partial class _Default : System.Web.UI.Page
{
    protected FileUpload FileUpload1;
    protected Button Button1;
    protected Button Button2;
    protected Label Label1;
    protected Label Label3;
    protected TextBox TextBox3;
    protected TextBox TextBox1;
    protected TextBox TextBox2;
    protected Label Label2;
    protected HtmlForm MyForm;

    protected void Page_Load(object sender, EventArgs e)
    {
        Label1.Text = "";
        Label2.Visible = false;

        if (!IsPostBack)
        {
            // The script runs only on the first load, so the screen size reaches the server on the
            // next postback, where Button1_Click divides TextBox1's width among the columns.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "ff", "<script>window.onload = function() {var width; var height; if(self.screen) {width = screen.width; height=screen.height;} else {width = 800; height=600;} MyForm.TextBox1.value=width; MyForm.TextBox2.value=height;}</script>");
            // A nonzero result means no usable cookie was found, so the grid falls back to four
            // columns.
            if (iBeginCheckedCookies() != 0)
            {
                TextBox3.Text = "4";
            }
        }

    }
    /// <summary>
    /// Each pattern is searched in turn and its matches appended, so the list is grouped by pattern
    /// order (all .bmp files, then .gif, and so on), not sorted by name.
    /// </summary>
    private ArrayList GetAllImage(string sPath)
    {
        string[] filter = new string[] { "*.bmp", "*.gif", "*.jpg", "*.jpeg", "*.png", "*.wmf", "*.emf", "*.ico", "*.avi", "*.wav" , "*.mp3", "*.mid" };

        ArrayList list = new ArrayList();
        DirectoryInfo dir = new DirectoryInfo(sPath);
        foreach (string f in filter)
        {
            FileInfo[] list2 = dir.GetFiles(f);
            if (list2.Length > 0)
            {
                list.AddRange(list2);
            }
        }

        return list;
    }
    private void vCreateCookies()
    {
        int iTimeOut = 100000; //Время кук в минутах


        // The screen width goes in as the ticket name and the column count as user data, which
        // iBeginCheckedCookies reads back. 100000 minutes is about 69 days, applied to both the
        // ticket and the cookie.
        FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, TextBox1.Text.Trim(), DateTime.Now, DateTime.Now.AddMinutes(iTimeOut), true, TextBox3.Text.Trim());


        //шифруем тикет
        HttpCookie cookie = new HttpCookie("photo", FormsAuthentication.Encrypt(ticket));
        //время истечения жизни тикета
        cookie.Expires = DateTime.Now.AddMinutes(iTimeOut);
        Response.Cookies.Add(cookie);

        HttpCookie cookieSESS;
        try
        {
            cookieSESS = Context.Request.Cookies["USER"];
            FormsAuthenticationTicket ticket1USE = FormsAuthentication.Decrypt(cookieSESS.Value);
        }
        catch (Exception fErr)
        {
          
        }
    }
    /// <summary>
    /// Returns 0 only when the "photo" cookie decrypts, has not expired and carries non-empty user
    /// data, which is copied into TextBox3. A missing or undecryptable cookie throws inside the try
    /// and ends in 1, as do expiry and empty data.
    /// </summary>
    private int iBeginCheckedCookies()
    {
        bool fBegin = true;
        HttpCookie cookie = null;
        FormsAuthenticationTicket ticket = null;

        //Получаем куки
        try
        {

            cookie = Request.Cookies["photo"];

            //Получаем значение  - расшифровавыем
            ticket = FormsAuthentication.Decrypt(cookie.Value);
        }
        catch (Exception fErr)
        {
            ticket = null;
            fBegin = false;
        }

        if (ticket != null)
        {
            if (fBegin)
            {
                //Проверяем, возможно, время жизни кукиса закончилась
                if (ticket.Expiration > DateTime.Now)
                {
                    //Получаем информацию
                    string userData = ticket.UserData;

                    if (userData != string.Empty)
                    {
                        TextBox3.Text = userData;

                        return 0;
                    }
                }
                else
                {
                    //Время жизни кукиса закончилась
                    return 1;
                }
            }
        }

        return 1;
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        if (!(FileUpload1.HasFile))
        {
            Label1.ForeColor = System.Drawing.Color.Red;
            Label1.Text = "В начале необходимо выбрать файлы - нажмите кнопку \"Обзор\"";
            return;
        }


        string sp = FileUpload1.PostedFile.FileName;
        // A name with a backslash is taken as a full path and its folder is listed as is; a bare
        // name is saved into a new random temp folder, so that folder holds only the uploaded
        // file.
        if (sp.LastIndexOf("\\") < 0)
        {
            //браузер прислал только имя файла, без папки: показываем сам загруженный файл
            sp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + "\\" + Path.GetFileName(sp);
            FileUpload1.SaveAs(sp);
        }
        string spath = sp.Substring(0, sp.LastIndexOf("\\"));
        string spath2 = string.Empty;

        Table table1 = new Table();
        table1.BorderWidth = 1;
        table1.BorderStyle = BorderStyle.Solid;
        table1.Width = Unit.Percentage(99);

        TableRow tr = new TableRow();

        int iKoll = 4;
        try
        {
            // Text that is not a number, or a value below one, lands in the catch and resets to 4
            // columns; the cookie is written only after a valid count is parsed.
            iKoll = Int32.Parse(TextBox3.Text.Trim());
            if (iKoll < 1)
            {
                throw new FormatException("Столбцов должно быть не меньше одного");
            }

            vCreateCookies();
        }
        catch (Exception fErr)
        {
            TextBox3.Text = "4";
            iKoll = 4;
        }


        // Example: a width of 1380 with 4 columns gives (1380 - 100) / 4 = 320 pixels wide and 3 *
        // 320 / 4 = 240 high, a 4:3 cell.
        int sizeX = (Convert.ToInt32(TextBox1.Text.Trim()) - 100) / iKoll;
        int sizeY = 3 * sizeX / 4;

        if (FileUpload1.HasFile)
        {
            Label2.Visible = true;
            ArrayList list = GetAllImage(spath);

            //делаем копии файлов
            for (int i = 0; i < list.Count; i++)
            {

                // A new row opens every iKoll items; with 4 columns, items 0, 4 and 8 each start a
                // row.
                if (i % iKoll == 0)
                {
                    tr = new TableRow();
                    table1.Rows.Add(tr);
                }

                TableCell tc = new TableCell();
                tr.Cells.Add(tc);

                FileInfo fi = (FileInfo)list[i];
                spath2 = Context.Request.PhysicalApplicationPath + "File\\" + fi.Name;
                // Overwriting is allowed, so showing the same folder again replaces the earlier
                // copies.
                File.Copy(spath + "\\" + fi.Name, spath2, true);

                System.Web.UI.WebControls.Image img = new System.Web.UI.WebControls.Image();
                string strEXT = fi.Extension.ToUpper();
                // Audio and video files show a fixed icon, while the anchor below still links to
                // the copied file itself.
                if (strEXT == ".AVI")
                {
                    img.ImageUrl = "avi.bmp";
                }
                else if (strEXT == ".WAV")
                {
                    img.ImageUrl = "wav.bmp";
                }
                else if (strEXT == ".MP3")
                {
                    img.ImageUrl = "mp3.bmp";
                }
                else if (strEXT == ".MID")
                {
                    img.ImageUrl = "mid.bmp";
                }
                else
                {
                   img.ImageUrl = "File\\" + fi.Name;
                }
               
                img.Width = Unit.Pixel(sizeX);
                img.Height = Unit.Pixel(sizeY);
                img.BorderWidth = 1;
                img.BorderStyle = BorderStyle.Solid;

                HtmlAnchor anchor = new HtmlAnchor();
                anchor.HRef = "File\\" + fi.Name;
                anchor.Target = "_blank";
                anchor.Controls.Add(img);
                tc.Controls.Add(anchor);
            }

            this.Controls.Add(table1);
            // The path differs from the posted name only when the upload went to a temp folder, so
            // only that folder is deleted, after its file has been copied.
            if (sp != FileUpload1.PostedFile.FileName)
            {
                Directory.Delete(spath, true);
            }
        }

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        vDelete();
    }
    /// <summary>
    /// Uses the same twelve patterns as GetAllImage on the File folder. Attributes are reset to
    /// Normal first because File.Delete throws on read-only files.
    /// </summary>
    private void vDelete()
    {
        string[] filter = new string[] { "*.bmp", "*.gif", "*.jpg", "*.jpeg", "*.png", "*.wmf", "*.emf", "*.ico", "*.avi", "*.wav", "*.mp3", "*.mid" };

        ArrayList list2 = new ArrayList();
        DirectoryInfo dir2 = new DirectoryInfo(Context.Request.PhysicalApplicationPath + "File");
        foreach (string f in filter)
        {
            FileInfo[] list22 = dir2.GetFiles(f);
            if (list22.Length > 0)
            {
                list2.AddRange(list22);
            }
        }
        for (int i2 = 0; i2 < list2.Count; i2++)
        {
            FileInfo fi = (FileInfo)list2[i2];
            string spath = Context.Request.PhysicalApplicationPath + "File\\" + fi.Name;
            File.SetAttributes(spath, FileAttributes.Normal);
            File.Delete(spath);
        }

        Label1.ForeColor = System.Drawing.Color.Red;
        Label1.Text = "Директория с файлами очищена от ранее загруженных файлов";
    }
}
