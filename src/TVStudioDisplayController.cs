/*
 * Runs a scrolling text ticker with a layered picture screen, fed from the campaign's saved TV
 * items. Two text meshes leapfrog. Both slide left each frame, and when the older text's right
 * edge passes m_minX, the screen switches to the newer item's picture. The emptied mesh then takes
 * the next item, placed after the other text plus padding but never left of m_maxX, and items wrap
 * to the first after the last. A pooled middle picture is released before another pooled one
 * replaces it, and on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TVStudioDisplayController : JalreFen.Singleton<TVStudioDisplayController>
{
	[SerializeField]
	private float m_maxX=190f;

	[SerializeField]
	private float m_minX=-190f;

	[SerializeField]
	private float m_padding=15f;

	[SerializeField]
	private tk2dTextMeshMulti m_textSetterA;

	[SerializeField]
	private tk2dTextMeshMulti m_textSetterB;

	[SerializeField]
	private Renderer m_screenRendererBack;

	[SerializeField]
	private Renderer m_screenRendererMid;

	[SerializeField]
	private Renderer m_screenRendererFront;

	[SerializeField]
	private int m_portraitMaxHeight=400;

	[SerializeField]
	private int m_shipPhotoMaxHeight=400;

	[SerializeField]
	private int m_fullCrewPhotoMaxHeight=500;

	[SerializeField]
	private int m_championPhotoMaxHeight=400;

	private List<SaveData.SerialisedTVItem> m_serialisedTVItems=new List<SaveData.SerialisedTVItem>();

	[SerializeField]
	private float m_movementSpeed;

	private tk2dTextMeshMulti m_currentTextMesh;

	private int m_nextIndex;

	private int m_currentIndex;

	private int m_otherIndex;

	private JalreFen.TexturePool.ActiveTexture m_currentMiddlePhoto;

	private void Start()
	{
		// Each renderer gets its own material copy, so the mainTexture changes SetImage makes
		// through sharedMaterial reach only these renderers.
		m_screenRendererBack.sharedMaterial=UnityEngine.Object.Instantiate(m_screenRendererBack.material);
		m_screenRendererMid.sharedMaterial=UnityEngine.Object.Instantiate(m_screenRendererMid.material);
		m_screenRendererFront.sharedMaterial=UnityEngine.Object.Instantiate(m_screenRendererFront.material);
		Refresh();
	}

	/// <summary>
	/// Rereads the campaign's TV items and restarts the ticker at the first one; with no items both
	/// texts are left empty and Update scrolls nothing.
	/// </summary>
	public void Refresh()
	{
		SaveData data=JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData();
		m_serialisedTVItems=data.GetTVItems();
		m_nextIndex=0;
		m_currentTextMesh=m_textSetterA;
		// Both texts are cleared and rebuilt first because SetNext measures the other mesh's
		// rendered width, and a stale text would push the first item further right.
		m_textSetterA.SetText(ProcessedLanguageData.ProcessedString.Empty);
		m_textSetterB.SetText(ProcessedLanguageData.ProcessedString.Empty);
		m_textSetterA.ForceBuild();
		m_textSetterB.ForceBuild();
		// The first item goes on A with its picture shown at once, then A is moved to m_minX so
		// the ticker opens with that text at the left; the second call queues the following item
		// on B after A's right edge.
		SetNext(forceImage:true);
		Vector3 localPosition=m_textSetterA.transform.localPosition;
		localPosition.x=m_minX;
		m_textSetterA.transform.localPosition=localPosition;
		SetNext();
	}

	/// <summary>
	/// Writes the item at m_nextIndex onto m_currentTextMesh and places it behind the other mesh.
	/// It then advances the indices and makes the other mesh current, so afterwards
	/// m_currentTextMesh holds the older text that Update watches.
	/// </summary>
	private void SetNext(bool forceImage=false)
	{
		if(m_serialisedTVItems.Count>0)
		{
			tk2dTextMeshMulti otherTextMesh=((m_currentTextMesh==m_textSetterA)?m_textSetterB:m_textSetterA);
			SaveData.SerialisedTVItem serialisedTVItem=m_serialisedTVItems[m_nextIndex];
			TVStudioCatalogueItem item=JalreFen.Singleton<TVStudioCatalogue>.Instance.GetItem(serialisedTVItem.m_catalogueItemIdentifier);
			ProcessedLanguageData.PreProcessedString namedText=JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(item.GetNamedText());
			PhasmidChampionData championData=null;
			// Champion data is looked up only for items naming a champion; otherwise it stays
			// null.
			if(!string.IsNullOrEmpty(serialisedTVItem.m_championIdentifier))
			{
				championData=JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetChampion(serialisedTVItem.m_championIdentifier);
			}
			ProcessedLanguageData.ProcessedString text;
			// The formatting decides which values fill the named text's placeholders, in order;
			// e.g. CrewMemberNameRoleShipName passes the full name, the localized title of the
			// primary role, then the ship name. Formats not listed get no substitutions.
			switch(item.GetFormatting())
			{
			case TVStudioCatalogueItem.Formatting.ShipName:
				text=namedText.GetProcessed(serialisedTVItem.m_shipDataSubstitute.GetShipName());
				break;
			case TVStudioCatalogueItem.Formatting.ChampionName:
				text=namedText.GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(championData.GetName()).GetProcessed());
				break;
			case TVStudioCatalogueItem.Formatting.ChampionNameShipName:
				text=namedText.GetProcessed(JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(championData.GetName()).GetProcessed(),serialisedTVItem.m_shipDataSubstitute.GetShipName());
				break;
			case TVStudioCatalogueItem.Formatting.CrewMemberName:
				text=namedText.GetProcessed(serialisedTVItem.m_crewMemberDataSubstitute.GetFullName());
				break;
			case TVStudioCatalogueItem.Formatting.CrewMemberNameRole:
				text=namedText.GetProcessed(serialisedTVItem.m_crewMemberDataSubstitute.GetFullName(),JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(serialisedTVItem.m_crewMemberDataSubstitute.GetRolePrimary().GetRoleType()).GetNamedTextTitle()).GetProcessed());
				break;
			case TVStudioCatalogueItem.Formatting.CrewMemberNameRoleShipName:
				text=namedText.GetProcessed(serialisedTVItem.m_crewMemberDataSubstitute.GetFullName(),JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetCrewRole(serialisedTVItem.m_crewMemberDataSubstitute.GetRolePrimary().GetRoleType()).GetNamedTextTitle()).GetProcessed(),serialisedTVItem.m_shipDataSubstitute.GetShipName());
				break;
			case TVStudioCatalogueItem.Formatting.CrewMemberShipName:
				text=namedText.GetProcessed(serialisedTVItem.m_crewMemberDataSubstitute.GetFullName(),serialisedTVItem.m_shipDataSubstitute.GetShipName());
				break;
			default:
				text=namedText.GetProcessed();
				break;
			}
			m_currentTextMesh.SetText(text);
			m_currentTextMesh.ForceBuild();
			// Right edge of the other text in local units: local x is taken as its left edge, and
			// the world-space bounds width is divided by world scale to undo scaling.
			float otherRightEdge=otherTextMesh.transform.localPosition.x+otherTextMesh.GetComponent<MeshRenderer>().bounds.size.x/otherTextMesh.transform.lossyScale.x;
			Vector3 localPosition=m_currentTextMesh.transform.localPosition;
			// E.g. with padding 15, an edge at 400 places the new text at 415, while an edge at 50
			// gives m_maxX, 190.
			localPosition.x=Mathf.Max(otherRightEdge+m_padding,m_maxX);
			m_currentTextMesh.transform.localPosition=localPosition;
			// Only Refresh forces the picture here; otherwise Update sets it when the older text
			// leaves.
			if(forceImage)
			{
				SetImage(serialisedTVItem);
			}
			// m_currentIndex is the item just placed; m_nextIndex wraps to 0 after the last, so
			// with one item both meshes carry it in turn.
			m_currentIndex=m_nextIndex;
			m_otherIndex=m_nextIndex-1;
			if(m_otherIndex==-1)
			{
				m_otherIndex=m_serialisedTVItems.Count-1;
			}
			m_nextIndex++;
			if(m_nextIndex==m_serialisedTVItems.Count)
			{
				m_nextIndex=0;
			}
			m_currentTextMesh=otherTextMesh;
		}
	}

	private void SetImage(SaveData.SerialisedTVItem sti)
	{
		TVStudioCatalogueItem item=JalreFen.Singleton<TVStudioCatalogue>.Instance.GetItem(sti.m_catalogueItemIdentifier);
		Texture imageTexture=item.GetImageTexture();
		if(imageTexture!=null)
		{
			m_screenRendererFront.enabled=true;
			m_screenRendererFront.sharedMaterial.mainTexture=imageTexture;
		}
		else
		{
			m_screenRendererFront.enabled=false;
		}
		Texture imageTextureBackground=item.GetImageTextureBackground();
		if(imageTextureBackground!=null)
		{
			m_screenRendererBack.enabled=true;
			m_screenRendererBack.sharedMaterial.mainTexture=imageTextureBackground;
		}
		else
		{
			m_screenRendererBack.enabled=false;
		}
		switch(item.GetTextureFormat())
		{
		// Formats not listed hide the middle layer.
		default:
			m_screenRendererMid.enabled=false;
			break;
		case TVStudioCatalogueItem.MiddleTextureFormat.CrewPortrait:
			// The picture already in use is released before its replacement is taken, so each Use
			// here is matched by one StopUse.
			if(m_currentMiddlePhoto!=null)
			{
				m_currentMiddlePhoto.StopUse();
				m_currentMiddlePhoto=null;
			}
			m_currentMiddlePhoto=sti.m_crewMemberDataSubstitute.GetPortraitPictureTexture();
			m_currentMiddlePhoto.Use();
			m_screenRendererMid.sharedMaterial.mainTexture=m_currentMiddlePhoto.GetTexture();
			m_screenRendererMid.enabled=true;
			// Height is fixed at the max height and width follows the aspect ratio; e.g. a 300x400
			// portrait with 400 gives a scale of 300 by 400.
			m_screenRendererMid.transform.localScale=new Vector3((float)m_currentMiddlePhoto.GetTexture().width/(float)m_currentMiddlePhoto.GetTexture().height*(float)m_portraitMaxHeight,m_portraitMaxHeight,1f);
			break;
		case TVStudioCatalogueItem.MiddleTextureFormat.ShipPortrait:
			if(m_currentMiddlePhoto!=null)
			{
				m_currentMiddlePhoto.StopUse();
				m_currentMiddlePhoto=null;
			}
			m_currentMiddlePhoto=sti.m_shipDataSubstitute.GetPhoto();
			m_currentMiddlePhoto.Use();
			m_screenRendererMid.sharedMaterial.mainTexture=m_currentMiddlePhoto.GetTexture();
			m_screenRendererMid.enabled=true;
			m_screenRendererMid.transform.localScale=new Vector3((float)m_currentMiddlePhoto.GetTexture().width/(float)m_currentMiddlePhoto.GetTexture().height*(float)m_shipPhotoMaxHeight,m_shipPhotoMaxHeight,1f);
			break;
		case TVStudioCatalogueItem.MiddleTextureFormat.Champion:
		{
			// The champion icon is a plain texture, so nothing is taken from or returned to the
			// pool.
			Texture characterIconTV=JalreFen.Singleton<CurrentGameState>.Instance.GetCurrentGameMode().GetCampaignData().GetChampion(sti.m_championIdentifier)
				.GetCharacterIconTV();
			m_screenRendererMid.sharedMaterial.mainTexture=characterIconTV;
			m_screenRendererMid.enabled=true;
			m_screenRendererMid.transform.localScale=new Vector3((float)characterIconTV.width/(float)characterIconTV.height*(float)m_championPhotoMaxHeight,m_championPhotoMaxHeight,1f);
			break;
		}
		case TVStudioCatalogueItem.MiddleTextureFormat.ShipAndCrewPortrait:
			if(m_currentMiddlePhoto!=null)
			{
				m_currentMiddlePhoto.StopUse();
				m_currentMiddlePhoto=null;
			}
			// When no photo comes back, the middle layer is hidden.
			m_currentMiddlePhoto=sti.GetShipAndCrewPhoto();
			if(m_currentMiddlePhoto!=null)
			{
				m_currentMiddlePhoto.Use();
				m_screenRendererMid.sharedMaterial.mainTexture=m_currentMiddlePhoto.GetTexture();
				m_screenRendererMid.enabled=true;
				m_screenRendererMid.transform.localScale=new Vector3((float)m_currentMiddlePhoto.GetTexture().width/(float)m_currentMiddlePhoto.GetTexture().height*(float)m_fullCrewPhotoMaxHeight,m_fullCrewPhotoMaxHeight,1f);
			}
			else
			{
				m_screenRendererMid.enabled=false;
			}
			break;
		}
	}

	private void OnDestroy()
	{
		// Releases the pooled picture still held, if any.
		if(m_currentMiddlePhoto!=null)
		{
			m_currentMiddlePhoto.StopUse();
			m_currentMiddlePhoto=null;
		}
	}

	private void Update()
	{
		// Both texts move left at m_movementSpeed units per second; once the older text's right
		// edge is past m_minX, the picture switches to the item on the other mesh and the emptied
		// mesh takes the next item.
		if(m_serialisedTVItems.Count>0)
		{
			float movement=Time.deltaTime*m_movementSpeed;
			m_textSetterA.transform.localPosition-=new Vector3(movement,0f,0f);
			m_textSetterB.transform.localPosition-=new Vector3(movement,0f,0f);
			float x=m_currentTextMesh.transform.localPosition.x+m_currentTextMesh.GetComponent<MeshRenderer>().bounds.size.x/m_currentTextMesh.transform.lossyScale.x;
			if(x<m_minX)
			{
				SetImage(m_serialisedTVItems[m_currentIndex]);
				SetNext();
			}
		}
	}
}
