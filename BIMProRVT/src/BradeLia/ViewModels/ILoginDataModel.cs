using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using JetBrains.Annotations;
using NLog.Layouts;
using RestSharp;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;

namespace BradeLia.ViewModels
{
	public abstract class ILoginDataModel : IViewModel
	{
		public string UrlOverride
		{
			get
			{
				if (!UseCustomApiUrl)
				{
					return SelectedOverride;
				}
				else if (!string.IsNullOrWhiteSpace(CustomApiUrl))
				{
					return CustomApiUrl;
				}
				else
				{
					return "FailureApi";
				}
			}
		}
		public string SelectedOverride { get => Get<string>(defaultValue: BradeLiaFabRestClient.Instance.DefaultApiUrl.ToString()); set => SetNotify(value); }

		public SecureString Password { get; set; }
		public string UserName { get; set; }

		public abstract ObservableCollection<string> LoginHistory { get; }

		public char[] ShowEnvironmentUrlsKeyPattern { get; } = "showurl".ToCharArray();
		public bool CapsLockOn { get => Get<bool>(); set => SetNotify(value, new[] { nameof(ILoginDataModel.WindowHeight) }); }

		public bool LoginFailed { get => Get<bool>(); set => SetNotify(value, new[] { nameof(ILoginDataModel.WindowHeight), nameof(ILoginDataModel.FailureMessage) }); }

		public bool IsExistingPassword { get => Get<bool>(defaultValue: true); set => SetNotify(value, new[] { nameof(ILoginDataModel.EnablePasswordPeek) }); }
		public bool EnablePasswordPeek
		{
			get => !IsExistingPassword;
		}

		public bool ShowPassword { get => Get<bool>(); set => SetNotify(value); }
		public bool IsDevLoginEnabled { get => Get<bool>(); set => SetNotify(value, new[] { nameof(ILoginDataModel.WindowHeight) }); }
		private double _baseHeight { get => Get<double>(defaultValue: 190); set => SetNotify(value); }

		public double WindowHeight
		{
			get
			{
				var height = _baseHeight;
				if (CapsLockOn)
				{
					height += 15;
				}
				if (LoginFailed)
				{
					height += 15;
				}
				if (IsDevLoginEnabled)
				{
					height += 25;
				}
				return height;
			}
			set { }
		}

		public bool ShowApiUrlSelection { get => Get<bool>(defaultValue: RunningInDebug); set => SetNotify(value); }
		public bool RunningInDebug
		{
			get
			{
#if DEBUG
				return true;
#else
                return false;
#endif
			}
		}
		public Dictionary<string, string> UrlList { get; } = BradeLiaFabRestClient.Instance.AcceptedApiUrls.ToDictionary(x => x.Key, x => x.Value.ToString());

		public string CustomApiUrl { get => Get<string>(); set => SetNotify(value,new[] {nameof(ShowOtherApiUrlExample)}); }
		public bool UseCustomApiUrl { get => Get<bool>(); set => SetNotify(value, new[] { nameof(ShowOtherApiUrlExample) }); }
		public bool ShowOtherApiUrlExample { get => string.IsNullOrEmpty(CustomApiUrl); }
		public string FailureMessage { get => Get<string>(); set => SetNotify(value); }

		public abstract IRestResponse Authenticate();
		public abstract void DeAuthenticate();
	}
}
