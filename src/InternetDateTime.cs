using System;
using System.Net.Http;
using System.Threading.Tasks;

// The current date and time from a time server: Refresh() asks it over HTTP on a background task and reads the
// reply's Date header (first when the instance is made); Last is the local time last received, null until then or
// after a failure.
public class InternetDateTime
{
	private const string k_sServerUrlVariable = "TIME_SERVER_URL";
	private const string k_sDefaultServerUrl = "http://127.0.0.1:8080/";

	private static InternetDateTime g_instance;
	private static readonly HttpClient g_client = new HttpClient();

	public string m_sServerUrl = Environment.GetEnvironmentVariable(k_sServerUrlVariable) ?? k_sDefaultServerUrl;

	private readonly object m_oLock = new object();
	private DateTime? m_dtLast;

	public static InternetDateTime Get
	{
		get
		{
			if (g_instance == null)
			{
				g_instance = new InternetDateTime();
				g_instance.Refresh();
			}
			return g_instance;
		}
	}

	public DateTime? Last
	{
		get
		{
			lock (m_oLock)
			{
				return m_dtLast;
			}
		}
	}

	public void Refresh()
	{
		string sUrl = m_sServerUrl;
		Task.Run(async () =>
		{
			DateTime? dtReceived = null;
			try
			{
				using (HttpResponseMessage oResponse = await g_client.GetAsync(sUrl, HttpCompletionOption.ResponseHeadersRead))
				{
					if (oResponse.Headers.Date.HasValue)
					{
						dtReceived = oResponse.Headers.Date.Value.LocalDateTime;
					}
				}
			}
			catch (Exception)
			{
			}

			lock (m_oLock)
			{
				m_dtLast = dtReceived;
			}
		});
	}
}
