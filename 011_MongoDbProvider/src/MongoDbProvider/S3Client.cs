/*
 * Configures an AuthSessionFactory held in eyn for object-storage requests and relays its many
 * callbacks to an IBinaryWriterA handler. Plain setters write straight to eyn, proxy settings go
 * to the object from eyn.pi(), and request options go to the one from eyn.RX(). Each ByName
 * variant maps a case-insensitive name to the integer its numeric setter takes. The setters,
 * Invoke and GetLastMessage turn CryptoException into S3ClientException, while GetContent does
 * not. Callbacks reach this instance because the constructor registers it with the factory, and
 * each is dropped while no handler is set.
 */
using System;
namespace MongoDbProvider
{
	internal class S3Client : xji, TransferEvents, P, IDisposable
	{
		private IBinaryWriterA events = null;
		public S3Client() : this(null)
		{
		}
		public S3Client(IBinaryWriterA handler) : this(handler, null)
		{
		}
		public S3Client(IBinaryWriterA handler, object owner)
		{
			// eyn is cleared first, so it remains null if the factory constructor throws.
			this.eyn = null;
			this.events = null;
			this.events = handler;
			// A CryptoException during setup is swallowed, so the defaults after the failing call
			// stay unapplied and the constructor does not fail because of it.
			try
			{
				this.eyn = new AuthSessionFactory(this, (owner == null) ? this : owner);
				// Among these defaults: the access key id (u) starts empty, certificate
				// verification (D) on, region (S) "us-east-1" and timeout (rP) 60. SetAccessKeyId,
				// SetVerifyCertificate, SetRegion and SetTimeoutSeconds later replace these
				// values.
				this.eyn.J("");
				this.eyn.i(0);
				this.eyn.u("");
				this.eyn.p(0);
				this.eyn.IJ(0);
				((HttpTransferBase)this.eyn).SetLocalFile("");
				this.eyn.D(true);
				this.eyn.S("us-east-1");
				this.eyn.di("");
				this.eyn.rP(60);
			}
			catch (CryptoException)
			{
			}
		}
		public void Dispose()
		{
			if (this.eyn != null)
			{
				this.eyn.Dispose();
				this.eyn = null;
			}
		}
		public void SetAccessKeyId(string value)
		{
			try
			{
				this.eyn.u(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProxyType(int value)
		{
			try
			{
				// Proxy settings go to the object from eyn.pi(); the numeric codes are those
				// SetProxyTypeByName uses.
				this.eyn.pi().n(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProxyTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CryptoException("The Enum string value can't be null.");
				}
				// Matching is case-insensitive via ToUpper: NONE, TUNNEL, SOCKS4 and SOCKS5 map to
				// 0, 1, 2 and 3, so "socks5" gives 3.
				string text = value.ToUpper();
				if (text != null)
				{
					if (!(text == "NONE"))
					{
						if (!(text == "TUNNEL"))
						{
							if (!(text == "SOCKS4"))
							{
								if (!(text == "SOCKS5"))
								{
									if (text == "SOCKS4A")
									{
										// SOCKS4A is 10, not 4, so the codes are not consecutive.
										this.SetProxyType(10);
										return;
									}
								}
								else
								{
									this.SetProxyType(3);
									return;
								}
							}
							else
							{
								this.SetProxyType(2);
								return;
							}
						}
						else
						{
							this.SetProxyType(1);
							return;
						}
					}
					else
					{
						this.SetProxyType(0);
						return;
					}
				}
				// Any name that matched nothing ends here, and the message quotes the caller's
				// original casing. For example, "Http" gives "The Enum string value 'Http' is
				// invalid.".
				throw new CryptoException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CryptoException error)
			{
				// A CryptoException thrown in this method is wrapped here. An S3ClientException
				// already raised inside SetProxyType is not a CryptoException and passes out
				// unchanged, so it is not wrapped twice.
				throw new S3ClientException(error);
			}
		}
		public void SetProxyHost(string value)
		{
			try
			{
				this.eyn.pi().T(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProxyUser(string value)
		{
			try
			{
				this.eyn.pi().v(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProxyPort(int value)
		{
			try
			{
				this.eyn.pi().k(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProxyPassword(string value)
		{
			try
			{
				this.eyn.pi().u(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public byte[] GetContent()
		{
			// Read straight from eyn.a() with no error translation.
			byte[] result = this.eyn.a();
			return result;
		}
		public void SetContent(byte[] value)
		{
			try
			{
				this.eyn.B(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetVerifyCertificate(bool value)
		{
			try
			{
				this.eyn.D(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetAuthType(int value)
		{
			try
			{
				// This setter and the request options below go to the object returned by eyn.RX().
				this.eyn.RX().n(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetAuthTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CryptoException("The Enum string value can't be null.");
				}
				// Names compare after ToUpper: BASIC to NEGOTIATE map to 0 through 5 in listed
				// order, so "ntlm" gives 4. Null and unknown names raise a CryptoException that
				// the catch below turns into S3ClientException.
				switch (value.ToUpper())
				{
				case "BASIC":
					this.SetAuthType(0);
					break;
				case "DIGEST":
					this.SetAuthType(1);
					break;
				case "PROPRIETARY":
					this.SetAuthType(2);
					break;
				case "NONE":
					this.SetAuthType(3);
					break;
				case "NTLM":
					this.SetAuthType(4);
					break;
				case "NEGOTIATE":
					this.SetAuthType(5);
					break;
				default:
					throw new CryptoException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetPathStyle(bool value)
		{
			try
			{
				this.eyn.RX().ln(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetCustomEndpoint(string value)
		{
			try
			{
				this.eyn.RX().c(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetRetryCount(int value)
		{
			try
			{
				this.eyn.RX().T(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetRegionName(string value)
		{
			try
			{
				this.eyn.RX().m(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetSigningMode(int value)
		{
			try
			{
				this.eyn.RX().J(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetSigningModeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CryptoException("The Enum string value can't be null.");
				}
				// AUTOMATIC, ALWAYS, NEVER and TUNNEL map to 0 through 3 in that order,
				// case-insensitively, so "never" gives 2. Other names fall through to the
				// invalid-value exception.
				string text = value.ToUpper();
				if (text != null)
				{
					if (!(text == "AUTOMATIC"))
					{
						if (!(text == "ALWAYS"))
						{
							if (!(text == "NEVER"))
							{
								if (text == "TUNNEL")
								{
									this.SetSigningMode(3);
									return;
								}
							}
							else
							{
								this.SetSigningMode(2);
								return;
							}
						}
						else
						{
							this.SetSigningMode(1);
							return;
						}
					}
					else
					{
						this.SetSigningMode(0);
						return;
					}
				}
				throw new CryptoException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetEncryptionType(string value)
		{
			try
			{
				this.eyn.RX().R(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetRegion(string value)
		{
			try
			{
				// Writes the same S member the constructor set to "us-east-1", unlike
				// SetRegionName, which goes through eyn.RX().
				this.eyn.S(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProviderType(int value)
		{
			try
			{
				this.eyn.dS(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetProviderTypeByName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CryptoException("The Enum string value can't be null.");
				}
				// The ten named providers map to 0 through 9 in listed order and CUSTOM maps to
				// 255. So "wasabi" gives 3 and "custom" gives 255.
				switch (value.ToUpper())
				{
				case "AMAZON_S3":
					this.SetProviderType(0);
					break;
				case "DIGITAL_OCEAN":
					this.SetProviderType(1);
					break;
				case "GOOGLE_STORAGE":
					this.SetProviderType(2);
					break;
				case "WASABI":
					this.SetProviderType(3);
					break;
				case "BACKBLAZE_B2":
					this.SetProviderType(4);
					break;
				case "HUAWEI":
					this.SetProviderType(5);
					break;
				case "ALIBABA":
					this.SetProviderType(6);
					break;
				case "IBM":
					this.SetProviderType(7);
					break;
				case "ORACLE":
					this.SetProviderType(8);
					break;
				case "LINODE":
					this.SetProviderType(9);
					break;
				case "CUSTOM":
					this.SetProviderType(255);
					break;
				default:
					throw new CryptoException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetTimeoutSeconds(int value)
		{
			try
			{
				// Replaces the timeout value of 60 set at construction.
				this.eyn.rP(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public string Invoke(string command)
		{
			string result;
			try
			{
				// The command string goes to L on eyn viewed as DisposableBase, and its string
				// result is returned.
				result = ((DisposableBase)this.eyn).L(command);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
			return result;
		}
		public void SetBucket(string value)
		{
			try
			{
				this.eyn.dO(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public void SetKeyPrefix(string value)
		{
			try
			{
				this.eyn.dB(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		public string GetLastMessage()
		{
			string result;
			try
			{
				result = this.eyn.cd();
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
			return result;
		}
		public void SetObjectKey(string value)
		{
			try
			{
				this.eyn.dc(value);
			}
			catch (CryptoException error)
			{
				throw new S3ClientException(error);
			}
		}
		/// <summary>
		/// Callbacks from eyn arrive here and pass their arguments unchanged to the handler method
		/// called inside, whose names differ from these. They are virtual, so a subclass may
		/// override them, and with no handler each does nothing.
		/// </summary>
		public virtual void OnRequestStart(string first, string second, string third, string fourth)
		{
			if (this.events != null)
			{
				this.events.OnProgress(first, second, third, fourth);
			}
		}
		public virtual void OnRetry(int count)
		{
			if (this.events != null)
			{
				this.events.OnRetry(count);
			}
		}
		public virtual void OnPartUploaded(int partNumber, string value)
		{
			if (this.events != null)
			{
				this.events.OnInfo(partNumber, value);
			}
		}
		public virtual void OnBytesProgress(int first, int second, bool[] flags)
		{
			if (this.events != null)
			{
				this.events.OnBlockStatus(first, second, flags);
			}
		}
		public virtual void OnErrorDetail(string name, string value)
		{
			if (this.events != null)
			{
				this.events.OnStatusText(name, value);
			}
		}
		public virtual void OnResponseHeader(int code, string name, string value)
		{
			if (this.events != null)
			{
				this.events.OnWarning(code, name, value);
			}
		}
		public virtual void OnObjectInfo(string name, string value)
		{
			if (this.events != null)
			{
				this.events.OnHeader(name, value);
			}
		}
		/// <summary>
		/// The two OnTrace overloads are told apart by parameter types: this one starts with bucket
		/// and key strings, while OnBucketEntry's starts with an int index.
		/// </summary>
		public virtual void OnObjectDetails(string bucket, string key, string etag, long size, string storageClass, string lastModified, string ownerId, string ownerName, string versionId, bool isLatest, bool isDeleted)
		{
			if (this.events != null)
			{
				this.events.OnTrace(bucket, key, etag, size, storageClass, lastModified, ownerId, ownerName, versionId, isLatest, isDeleted);
			}
		}
		public virtual void OnBucketEntry(int index, string name, string value, long size, string first, string second, string third)
		{
			if (this.events != null)
			{
				this.events.OnTrace(index, name, value, size, first, second, third);
			}
		}
		public virtual void OnMetadata(string name, string value)
		{
			if (this.events != null)
			{
				this.events.OnNotice(name, value);
			}
		}
		public virtual void OnRangeRead(int direction, long transferred, long total, int percent)
		{
			if (this.events != null)
			{
				this.events.OnTransfer(direction, transferred, total, percent);
			}
		}
		public virtual void OnDataBlock(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.events != null)
			{
				this.events.WriteLogFile(data, first, second, third, flags);
			}
		}
		public virtual void OnMessage(string message)
		{
			if (this.events != null)
			{
				this.events.OnError(message);
			}
		}
		public virtual void OnStatusCode(int code)
		{
			if (this.events != null)
			{
				this.events.OnCode(code);
			}
		}
		public virtual void OnPartData(int partNumber, long offset, int length, byte[] data)
		{
			if (this.events != null)
			{
				this.events.OnData(partNumber, offset, length, data);
			}
		}
	}
}
