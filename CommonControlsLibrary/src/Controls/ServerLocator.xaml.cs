/*
 * Finds servers on the local network by UDP broadcast and lets the user pick one by name. The
 * refresh handler works on a background thread. For each local address not ending in ".1" it
 * broadcasts a fixed ASCII token to port 8300, then listens for about five seconds and
 * deserializes each reply through a binder that admits only the payload type and a few simple
 * types. Replies carrying the expected token are added to ServerCollection on the UI thread, and
 * repeated addresses are skipped. Choosing a list entry or browsing fills the text box, and Select
 * copies that text into ServerProperty.ServerName before closing the host window.
 */
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls;
using CommonControlsLibrary.Implementation;
using NoahSystemCS_SharedLib.IO;
using System.IO;
using Microsoft.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Controls
{
	public partial class ServerLocator : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Set to true at the start of a refresh and back to false at the end, both through the
		/// dispatcher, so bindings can show that a search is running.
		/// </summary>
		public static readonly DependencyProperty IsProcessingProperty =
		DependencyProperty.Register("IsProcessing", typeof(bool), typeof(ServerLocator), new UIPropertyMetadata(false));
		/// <summary>
		/// Destination port for the broadcast; replies come back to the port chosen when each
		/// socket binds.
		/// </summary>
		private const int Port = 8300;
		public bool IsProcessing
		{
			get { return (bool)GetValue(IsProcessingProperty); }
			set { SetValue(IsProcessingProperty, value); }
		}
		/// <summary>
		/// One entry per responding server; ServerIp is the key used to drop repeated replies.
		/// </summary>
		public class ServerData
		{
			public string ServerName {get; set;}
			
			public string ServerVersion {get; set;}
			
			public string ServerIp {get; set;}
		}
		
		/// <summary>
		/// The type is looked up from the assembly and type names without throwing, and kept only
		/// if it is the payload class, a primitive, an enum, string or one of the listed value
		/// types. Anything else, including a name that does not resolve, raises
		/// SerializationException. The receive loop does not catch that per packet, so it ends
		/// listening on that address through the outer handler.
		/// </summary>
		private sealed class PayloadBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type != null && (type == typeof(CommonUtil.Payload) || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(Version) || type == typeof(TimeSpan) || type == typeof(decimal)))
				{
					return type;
				}
				throw new SerializationException("Unexpected type in server reply: " + typeName);
			}
		}
		
		/// <summary>
		/// ObservableCollection raises change notifications on the thread that changes it, so every
		/// change here goes through the dispatcher.
		/// </summary>
		private ObservableCollection<ServerData> _ServerCollection = new ObservableCollection<ServerData>();
		/// <summary>
		/// Captured once at construction; each refresh resolves it again to list the local
		/// addresses it broadcasts from.
		/// </summary>
		private string hostname = Dns.GetHostName();
		
		public ServerLocator()
		{
			InitializeComponent();
		}
		public ObservableCollection<ServerData> ServerCollection {
			get {
				return _ServerCollection;
			}
		}
		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{
			// Socket work runs on a new thread so the UI stays responsive, and each step that
			// touches controls is sent back through the dispatcher.
			Thread tRunning = new Thread(() =>
			                             {
			                             	this.Dispatcher.InvokeIfRequired(() =>
			                             	                                 	{
			                             	                                 		textBox1.Clear();
			                             	                                 		ServerCollection.Clear();
			                             	                                 		IsProcessing = true;
			                             	                                 		this.Cursor = Cursors.Wait;
			                             	                                 	}, DispatcherPriority.Normal);
			                             	                                 		IPHostEntry myIP = Dns.Resolve(hostname);
			                             	                                 		foreach (IPAddress i in myIP.AddressList) {
			                             	                                 			if (i.ToString().EndsWith(".1") == false) {
			                             	                                 				using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)) {
			                             	                                 				IPEndPoint iep1 = new IPEndPoint(i, 0);
			                             	                                 				// Port 0 lets the system pick a free port, and
			                             	                                 				// replies to the broadcast arrive on that port.
			                             	                                 				s.Bind(iep1);
			                             	                                 				var ep = new IPEndPoint(IPAddress.Broadcast, Port);
			                             	                                 				// A socket must have the broadcast option set before
			                             	                                 				// it can send to 255.255.255.255.
			                             	                                 				s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
			                             	                                 				string GUID_Data = "{D24D8E68-7140-465A-BEE5-70344DA20164}";
			                             	                                 				System.Text.ASCIIEncoding asen = new System.Text.ASCIIEncoding();
			                             	                                 				byte[] sendbuf = asen.GetBytes(GUID_Data);
			                             	                                 				int endps = s.SendTo(sendbuf, ep);
			                             	                                 				try {
			                             	                                 					IPEndPoint senderEndPoint = new IPEndPoint(IPAddress.Any, 0);
			                             	                                 					EndPoint Remote = (EndPoint)(senderEndPoint);
			                             	                                 					string packet = "";
			                             	                                 					byte[] data = new byte[1000];
			                             	                                 					DateTime TimeStamp_Start = DateTime.Now;
			                             	                                 					// Deadline five seconds after listening starts, e.g.
			                             	                                 					// a start at 12:00:00 gives a checkpoint of
			                             	                                 					// 12:00:05.
			                             	                                 					DateTime TimeStamp_CheckPoint = TimeStamp_Start + new TimeSpan(0,0,0,5);
			                             	                                 					bool cont = true;
			                             	                                 					while (cont) {
			                             	                                 						// After each quiet half-second the receive throws
			                             	                                 						// SocketException, and the deadline is checked only
			                             	                                 						// then. Listening therefore ends at the first
			                             	                                 						// timeout after the deadline, and a steady stream of
			                             	                                 						// replies keeps the loop running.
			                             	                                 						s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
			                             	                                 						data = new byte[1000];
			                             	                                 						try {
			                             	                                 							// Remote is overwritten with the sender's endpoint,
			                             	                                 							// which is later used as the server address.
			                             	                                 							var recv = s.ReceiveFrom(data, ref Remote);
			                             	                                 							var bareData = (CommonUtil.Payload)ByteArrayToObject(data);
			                             	                                 							String guid = bareData.Guid;
			                             	                                 							// Only payloads carrying the expected reply token
			                             	                                 							// are treated as servers; other replies are ignored.
			                             	                                 							if (guid.Equals("{451C64BC-A680-4C5E-95E9-28ADAD293EA9}"))
			                             	                                 							{
			                             	                                 								packet = Remote.ToString().Split(':')[0];
			                             	                                 								// Invoke is synchronous, so the background loop
			                             	                                 								// waits until the entry is handled before it
			                             	                                 								// receives again.
			                             	                                 								this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => {
			                             	                                 								bool Exists = false;
			                             	                                 								foreach (ServerData sd in ServerCollection) {
			                             	                                 									if (sd.ServerIp.Equals(packet))
			                             	                                 									{
			                             	                                 										Exists = true;
			                             	                                 										break;
			                             	                                 									}
			                             	                                 								}
			                             	                                 								// Senders ending in ".1" and addresses already in
			                             	                                 								// the list are dropped, so each server appears once.
			                             	                                 								if ((packet.EndsWith(".1") == false) && (Exists == false))
			                             	                                 								{
			                             	                                 									ServerData sdata = new ServerData
			                             	                                 									{
			                             	                                 										ServerName = bareData.ServerName,
			                             	                                 										ServerVersion = bareData.NoahVersion,
			                             	                                 										ServerIp = Remote.ToString().Split(':')[0]
			                             	                                 									};
			                             	                                 									ServerCollection.Add(sdata);
			                             	                                 								}
			                             	                                 								}));
			                             	                                 							}
			                             	                                 						} catch (SocketException ) {
			                             	                                 							// Only after the deadline does a timeout end the
			                             	                                 							// loop; earlier timeouts just retry the receive.
			                             	                                 							if (DateTime.Now > TimeStamp_CheckPoint) {
			                             	                                 								break;
			                             	                                 							}
			                             	                                 						}
			                             	                                 					}
			                             	                                 				} catch (Exception ex ) {
			                             	                                 					// Failures are logged and the loop moves on to the
			                             	                                 					// next local address.
			                             	                                 					log4net.LogManager.GetLogger("*").Error("CommonControlsLibrary.Controls.ServerLocator.button1_Click() " + ex);
			                             	                                 				}
			                             	                                 				}
			                             	                                 			}
			                             	                                 		}
			                             	                                 	// Runs after every address has been tried, returning
			                             	                                 	// the control to its idle state.
			                             	                                 	this.Dispatcher.InvokeIfRequired(() =>
			                             	                                 	{
			                             	                                 		IsProcessing = false;
			                             	                                 		this.Cursor = Cursors.Arrow;
			                             	                                 	}, DispatcherPriority.Normal);
			                             });
			tRunning.Start();
		}
		
		/// <summary>
		/// The box is cleared first, so a cleared selection leaves it empty.
		/// </summary>
		void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			textBox1.Clear();
			ServerData sd = serverList.SelectedItem as ServerData;
			if (sd != null)
			{
				textBox1.Text = sd.ServerName;
			}
		}
		
		/// <summary>
		/// The bytes are copied into a memory stream, which is rewound to the start so
		/// deserialization reads from the first byte. The binder is attached before Deserialize, so
		/// it screens every type in the graph. The whole buffer is passed, not just the number of
		/// bytes received.
		/// </summary>
		public Object ByteArrayToObject(byte[] arrBytes)
		{
			MemoryStream memStream = new MemoryStream();
			BinaryFormatter binForm = new BinaryFormatter();
			binForm.Binder = new PayloadBinder();
			memStream.Write(arrBytes, 0, arrBytes.Length);
			memStream.Seek(0, SeekOrigin.Begin);
			return binForm.Deserialize(memStream);
		}
		
		void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			// The text box gets whatever name the browse dialog returns and can still be edited
			// before Select.
			textBox1.Text = Implementation.BrowseForServer.GetComputerName("Select Noah Server");
		}
		
		void SelectButton_Click(object sender, RoutedEventArgs e)
		{
			// The text box content is stored, so a typed name works as well as one chosen from the
			// list.
			ServerProperty.ServerName = textBox1.Text;
			CloseWindow();
		}
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			CloseWindow();
		}
		private void CloseWindow()
		{
			// Both Select and Cancel close the window that hosts this control.
			Window w = Window.GetWindow(this);
			w.Close();
		}
	}
}
