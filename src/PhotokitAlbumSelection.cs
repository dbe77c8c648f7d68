/*
 * Shows a modal tree of albums and folders held on a remote device and leaves the chosen album in
 * selectedAlbum, or null on cancel. Folder nodes get a DummyChild placeholder; expanding one
 * fetches its children by PUT to /albumListPhotoKit on a BackgroundWorker and swaps them in when
 * it completes. The add buttons ask for a title and PUT to /createCollection, then insert the
 * returned id as a new node. Each node's Tag holds its AlbumData, whose address and id drive every
 * request, and the spinner shows while one runs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;


namespace PhotoSync
{
    public class PhotokitAlbumSelection : Form
    {
        /// <summary>
        /// Top level entries as passed in; the tree nodes hold these same AlbumData objects in
        /// their Tags.
        /// </summary>
        private List<AlbumData> root;
        /// <summary>
        /// Only handed on to each CreateNewAlbumTitle dialog.
        /// </summary>
        private string lastParent = "";
        /// <summary>
        /// Read by the caller after the dialog closes: the album's data on Select, null on Cancel.
        /// </summary>
        public AlbumData selectedAlbum;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("PhotokitAlbumSelection");

        private IContainer components;
        private TreeView albumTree;
        private Button buttonOK;
        private Button buttonCancel;
        private Button buttonAddAlbum;
        private Button buttonAddFolder;
        private PictureBox busySpinner;

        /// <summary>
        /// InitializeComponent must run first because it creates the controls whose placeholder
        /// captions are replaced here with localized strings.
        /// </summary>
        public PhotokitAlbumSelection(List<AlbumData> albums, string lastParentDirectory)
        {
            InitializeComponent();
            root = albums;
            lastParent = lastParentDirectory;
            buttonCancel.Text = Strings.Cancel;
            buttonOK.Text = Strings.Select;
            buttonAddAlbum.Text = Strings.NewAlbum;
            buttonAddFolder.Text = Strings.NewFolder;
            this.Text = Strings.ChangeAlbum;
            fillNodesForRoot(root);
        }

        /// <summary>
        /// A folder gets one placeholder child so the tree draws an expand box before its contents
        /// are known; any other type becomes a leaf. The match is exact, so "Folder" would be a
        /// leaf.
        /// </summary>
        private void fillNodesForRoot(List<AlbumData> albums)
        {
            for (int i = 0; i < albums.Count; i++)
            {
                TreeNode node = null;
                if (albums[i].type.Equals("folder"))
                {
                    DummyChild[] dummyChildren = { new DummyChild(Strings.loading) };
                    node = new TreeNode(albums[i].name, dummyChildren);
                }
                else
                {
                    node = new TreeNode(albums[i].name);
                }
                node.Tag = albums[i];
                albumTree.Nodes.Add(node);
            }
        }

        // Select button
        private void buttonOK_Click(object sender, EventArgs e)
        {
            selectedAlbum = (AlbumData)albumTree.SelectedNode.Tag;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Clears any earlier choice so a cancelled dialog reports null.
            selectedAlbum = null;
            Close();
        }

        /// <summary>
        /// A node counts as unloaded while its sole child is the placeholder. The expansion is not
        /// cancelled, so the placeholder shows as a loading row until the worker completes.
        /// </summary>
        private void albumTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0] is DummyChild)
            {
                BackgroundWorker bw = new BackgroundWorker();
                busySpinner.Visible = true;
                bw.DoWork += (object sn, DoWorkEventArgs args) =>
                {
                    // Runs off the UI thread and only reads the node's Tag; the tree is changed in
                    // the completion handler, which WinForms runs back on the UI thread the worker
                    // was started from.
                    List<AlbumData> children = retrieveFolderListForNode((AlbumData)e.Node.Tag);
                    args.Result = children;
                };
                bw.RunWorkerCompleted += (object sn, RunWorkerCompletedEventArgs args) =>
                {
                    List<AlbumData> children = (List<AlbumData>) args.Result;
                    // An empty or failed fetch collapses the node and keeps the placeholder, so
                    // the next expansion tries again; otherwise the children are built like the
                    // top level, so subfolders also load lazily.
                    if (children != null && children.Count > 0)
                    {
                        e.Node.Nodes.Clear();

                        for (int i = 0; i < children.Count; i++)
                        {
                            TreeNode node = null;
                            if (children[i].type.Equals("folder"))
                            {
                                DummyChild[] dummyChildren = { new DummyChild(Strings.loading) };
                                node = new TreeNode(children[i].name, dummyChildren);
                            }
                            else
                            {
                                node = new TreeNode(children[i].name);
                            }
                            node.Tag = children[i];
                            e.Node.Nodes.Add(node);
                        }
                    }
                    else
                    {
                        e.Node.Collapse();
                    }

                    busySpinner.Visible = false;
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Any failure is logged and returns what was gathered so far, e.g. if the third entry
        /// lacks roll, the first two come back.
        /// </summary>
        private List<AlbumData> retrieveFolderListForNode(AlbumData node)                                                      
        {
            List<AlbumData> result = new List<AlbumData>();
            WebRequest request = null;

            try
            {
                request = WebRequest.Create("http://" + node.address + "/albumListPhotoKit");
                // PUT with the three-byte body "NOP" and a 20 second timeout; the parent id goes
                // in a header, e.g. id "abc" is sent as "YWJj".
                request.Method = "PUT";
                request.Timeout = 20000;                
                if (node != null)
                {
                    // Note we need to encode to base64 first, to avoid RFC2047                    
                    request.Headers.Add("X-ParentCollectionId", Convert.ToBase64String(Encoding.UTF8.GetBytes(node.id)));
                }

                byte[] data = Encoding.UTF8.GetBytes("NOP");
                request.ContentLength = data.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                var response = request.GetResponse();
                var responseStream = response.GetResponseStream();
                StreamReader sr = new StreamReader(responseStream);              
                string JSON = sr.ReadToEnd();
                sr.Close();
                responseStream.Close();
                response.Close();

                // The device answers with this exact text instead of JSON in that case, which
                // gives an empty list.
                if (JSON.Equals("No album support"))
                {
                    return result;
                }
                
                // Hack for some reason no root json obj
                JSON = "{ \"response\":" + JSON + "}";
            
                // After wrapping, [{...}] becomes { "response":[{...}]}, so the array is read back
                // from that key; a body that is not an array fails the cast and lands in the
                // catch.
                JArray jsonVal = (JArray)JObject.Parse(JSON)["response"];

                for (int i = 0; i < jsonVal.Count; i++)
                {
                    JObject album = (JObject)jsonVal[i];
                    
                    // Children inherit the parent's address, so later expansions and creations
                    // reach the same device; collectionType decides folder or album.
                    AlbumData albumData = new AlbumData { id = (string)album["id"], name = (string)album["name"], roll = (int)album["roll"], photokit = true, type = album["collectionType"].ToString(), address = node.address };
                    result.Add(albumData);
                }
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Error retrieving albums from iOS device: " + e.Message);
                }
                // Releases the request stream, response and connection left open by the error.
                if (request != null)
                {
                    request.Abort();
                }
            }

            return result;
        }

        /// <summary>
        /// The parent is the selected folder; with an album selected its parent is used instead, so
        /// new items never go under an album. No selection, or an album at the top level, puts the
        /// new item at the top level.
        /// </summary>
        private void createNewFolderForSelectedNode(bool isAlbum, string title)
        {
            BackgroundWorker bw = new BackgroundWorker();
            TreeNode selectedNode = albumTree.SelectedNode;
            TreeNode parentNode = selectedNode;
            
            // Every creation goes to the address of the first top level node.
            string address = ((AlbumData)albumTree.Nodes[0].Tag).address;
            busySpinner.Visible = true;
            bw.DoWork += (object sn, DoWorkEventArgs args) =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + address + "/createCollection");
                    request.Method = "PUT";
                    request.Timeout = 20000;
                    if (selectedNode != null)
                    {
                        if (((AlbumData)selectedNode.Tag).type.Equals("album"))
                        {
                            // parentNode is written here on the worker thread and read in the
                            // completion handler, which runs only after DoWork returns.
                            parentNode = selectedNode.Parent;
                        }
                    }

                    if (parentNode != null)
                    {
                        // Note we need to encode to base64 first, to avoid RFC2047                    
                        request.Headers.Add("X-ParentCollectionId", Convert.ToBase64String(Encoding.UTF8.GetBytes(((AlbumData)parentNode.Tag).id)));
                    }

                    // Note we need to encode to base64 first, to avoid RFC2047
                    request.Headers.Add("X-CollectionType", Convert.ToBase64String(Encoding.UTF8.GetBytes(isAlbum ? "album" : "folder")));
                    request.Headers.Add("X-CollectionTitle", Convert.ToBase64String(Encoding.UTF8.GetBytes(title)));
                    byte[] data = Encoding.UTF8.GetBytes("NOP");
                    request.ContentLength = data.Length;
                    Stream stream = request.GetRequestStream();
                    stream.Write(data, 0, data.Length);
                    stream.Close();

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    var responseStream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(responseStream);
                    string uuid = sr.ReadToEnd();
                    sr.Close();
                    responseStream.Close();

                    // The body is the new collection's id; an empty body or a status other than
                    // 200 gives an empty result, and an exception leaves the result null.
                    if (uuid != null && uuid.Length > 0 && response.StatusCode == HttpStatusCode.OK)
                    {
                        args.Result = uuid;
                    }
                    else
                    {
                        args.Result = "";
                    }
                    response.Close();
                }
                catch (Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("Error creating album on iOS device: " + e.Message);
                    }
                }
            };

            bw.RunWorkerCompleted += (object sn, RunWorkerCompletedEventArgs args) =>
            {
                busySpinner.Visible = false;
                // A failed creation, with an empty or null id, adds no node.
                string uuid = (string)args.Result;
                if (string.IsNullOrEmpty(uuid))
                {
                    return;
                }

                TreeNode node = null;
                if (!isAlbum)
                {
                    DummyChild[] dummyChildren = { new DummyChild(Strings.loading) };
                    node = new TreeNode(title, dummyChildren);
                }
                else
                {
                    node = new TreeNode(title);
                }

                AlbumData albumData = new AlbumData { id = uuid, name = title, roll = 0, photokit = true, type = isAlbum ? "album" : "folder", address = address };
                node.Tag = albumData;

                if (parentNode != null)
                {
                    // A parent still showing only its loading placeholder has it removed so the
                    // new node does not sit beside it.
                    if (parentNode.Nodes.Count == 1 && parentNode.Nodes[0] is DummyChild)
                    {
                        parentNode.Nodes.Clear();
                    }
                    parentNode.Nodes.Add(node);
                    if (!parentNode.IsExpanded)
                    {
                        parentNode.Expand();
                    }
                }
                else
                {
                    albumTree.Nodes.Add(node);
                }
                // Selecting the new node raises AfterSelect, so a new album enables Select at
                // once.
                albumTree.SelectedNode = node;
            };

            bw.RunWorkerAsync();
            albumTree.Select();
        }

        private void addAlbum()
        {
            // ShowDialog returns only after the dialog closes; an empty title creates nothing.
            CreateNewAlbumTitle createTitle = new CreateNewAlbumTitle(true, lastParent);
            createTitle.ShowDialog();
            if (createTitle.albumTitle.Length > 0)
            {
                createNewFolderForSelectedNode(true, createTitle.albumTitle);
            }
        }

        private void addFolder()
        {
            CreateNewAlbumTitle createTitle = new CreateNewAlbumTitle(false, lastParent);
            createTitle.ShowDialog();
            if (createTitle.albumTitle.Length > 0)
            {
                createNewFolderForSelectedNode(false, createTitle.albumTitle);
            }
        }

        private void buttonAddAlbum_Click(object sender, EventArgs e)
        {
            addAlbum();
        }

        private void buttonAddFolder_Click(object sender, EventArgs e)
        {
            addFolder();
        }

        private void albumTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Select is enabled only for albums, which keeps buttonOK_Click from reading a folder,
            // the loading placeholder (which has no Tag) or an empty selection.
            if (albumTree.SelectedNode.Tag != null && ((AlbumData)albumTree.SelectedNode.Tag).type.Equals("album"))
            {
                buttonOK.Enabled = true;
            }
            else
            { 
                buttonOK.Enabled = false;
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel also serve as the form's Accept and Cancel buttons, so Enter and Escape
        /// map to them, and TopMost keeps the dialog above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PhotokitAlbumSelection));
            this.albumTree = new TreeView();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.buttonAddAlbum = new Button();
            this.buttonAddFolder = new Button();
            this.busySpinner = new PictureBox();
            ((ISupportInitialize)(this.busySpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // albumTree
            // 
            this.albumTree.HideSelection = false;
            this.albumTree.Location = new System.Drawing.Point(12, 12);
            this.albumTree.Name = "albumTree";
            this.albumTree.Size = new System.Drawing.Size(401, 286);
            this.albumTree.TabIndex = 0;
            this.albumTree.BeforeExpand += new TreeViewCancelEventHandler(this.albumTree_BeforeExpand);
            this.albumTree.AfterSelect += new TreeViewEventHandler(this.albumTree_AfterSelect);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(256, 355);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "select";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(337, 355);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonAddAlbum
            // 
            this.buttonAddAlbum.Location = new System.Drawing.Point(13, 305);
            this.buttonAddAlbum.Name = "buttonAddAlbum";
            this.buttonAddAlbum.Size = new System.Drawing.Size(101, 23);
            this.buttonAddAlbum.TabIndex = 1;
            this.buttonAddAlbum.Text = "add album";
            this.buttonAddAlbum.UseVisualStyleBackColor = true;
            this.buttonAddAlbum.Click += new EventHandler(this.buttonAddAlbum_Click);
            // 
            // buttonAddFolder
            // 
            this.buttonAddFolder.Location = new System.Drawing.Point(120, 305);
            this.buttonAddFolder.Name = "buttonAddFolder";
            this.buttonAddFolder.Size = new System.Drawing.Size(100, 23);
            this.buttonAddFolder.TabIndex = 2;
            this.buttonAddFolder.Text = "add folder";
            this.buttonAddFolder.UseVisualStyleBackColor = true;
            this.buttonAddFolder.Click += new EventHandler(this.buttonAddFolder_Click);
            // 
            // busySpinner
            // 
            this.busySpinner.Image = global::PhotoSync.Properties.Resources.spinner;
            this.busySpinner.Location = new System.Drawing.Point(392, 304);
            this.busySpinner.Name = "busySpinner";
            this.busySpinner.Size = new System.Drawing.Size(20, 20);
            this.busySpinner.SizeMode = PictureBoxSizeMode.StretchImage;
            this.busySpinner.TabIndex = 5;
            this.busySpinner.TabStop = false;
            this.busySpinner.Visible = false;
            // 
            // PhotokitAlbumSelection
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(425, 390);
            this.Controls.Add(this.busySpinner);
            this.Controls.Add(this.buttonAddFolder);
            this.Controls.Add(this.buttonAddAlbum);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.albumTree);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PhotokitAlbumSelection";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PhotokitAlbumSelection";
            this.TopMost = true;
            ((ISupportInitialize)(this.busySpinner)).EndInit();
            this.ResumeLayout(false);
        }
    }


    /// <summary>
    /// BeforeExpand and the creation handler recognize an unloaded folder by a sole child of this
    /// type; having no Tag, it keeps Select disabled when picked.
    /// </summary>
    class DummyChild : TreeNode
    {
        public DummyChild(string name)
            : base(name)
        {            
        }
    }
}
