/*
 * Scrolls a row of m_numItems items by a normalized progress value, where item i sits at
 * i/(numItems-1) and progress stays within 0 to 1 during dragging and deceleration. UpdateInput
 * turns left-mouse input inside a band around the screen's vertical center into OnDrag calls, and
 * calls OnRelease when the button lifts or the pointer leaves that band mid-drag. OnDrag keeps the
 * latest velocities in a queue, and OnRelease averages them to choose a target item. Update must
 * run every frame to move progress and derive CurrentItem, which CalculatePoints and DrawDots read
 * for layout and dots.
 */
using UnityEngine;

using System.Collections;


[System.Serializable]
public class GuiCarousel
{
    /// <summary>
    /// Stopped holds progress on the target, Dragging adds velocity to progress, and Decelerating
    /// eases toward the target with SmoothDamp.
    /// </summary>
    private enum eCarouselState {
        kCarouselState_Stopped,
        kCarouselState_Dragging,
        kCarouselState_Decelerating,
    }

    /// <summary>
    /// Drag lengths and velocities below are measured in screen widths, because UpdateInput divides
    /// pixel deltas by Screen.width.
    /// </summary>
    private const float k_fSensitivity              = 1.0f;
    private const float k_fMinDragLength            = 0.05f;
    private const float k_fSingleItemDragVelocity   = 0.95f;
    private const float k_fSingleItemDragLength     = 0.25f;
    private const float k_fMaxVelocity              = 5.0f;
    private const int   k_nSwipeItems               = 4;
    private const float k_fVelocityScalePerItem     = 1.0f;
    private const float k_fTimePerItem              = 0.3f;
    private const float k_fResetNumPixels           = 3.0f;

    [HideInInspector]
    public int m_numItems = 0;

    private eCarouselState  m_state = eCarouselState.kCarouselState_Stopped;
    private int             m_targetItem = 0;
    /// <summary>
    /// Item i is centred when this equals i/(numItems-1).
    /// </summary>
    private float           m_currentProgress = 0.0f;
    private int             m_currentItem = 0;
    /// <summary>
    /// Progress units per second, and also the velocity that SmoothDamp reads and updates.
    /// </summary>
    private float           m_currentVelocity = 0.0f;

    private float           m_fTimeToReachTarget = 0.0f;
    /// <summary>
    /// Signed sum of drag deltas in screen widths since the last release.
    /// </summary>
    private float           m_fTotalDragLength = 0.0f;
    private float           m_fLastMouseX = 0.0f;

    public float            m_itemWidth = 0.5f;
    public float            m_itemAspect = 2.0f;
    public float            m_itemSpacing = 0.1f;

    private static readonly int k_nVelocityQueueSize = 4;
    /// <summary>
    /// Holds at most four recent drag velocities, so OnRelease averages out a jittery last frame.
    /// </summary>
    private Queue m_velocityQueue = new Queue( k_nVelocityQueueSize );
    
    public bool IsStopped {
        get { return ( m_state == eCarouselState.kCarouselState_Stopped ); }
    }
    
    public int NumPoints {
        get { return m_numItems; }
    }
    
    public int CurrentItem {
        get { return m_currentItem; }
    }

    /// <summary>
    /// The setter ignores out-of-range values. Example: 5 items, width 0.5, spacing 0.1 gives
    /// fMaxFling 2.4. Going from target 1 to 3 gives velocity 5/2.4×2 ≈ 4.17 and a time of 0.6 s.
    /// </summary>
    public int TargetItem {
        get { return m_targetItem; }
        
        set {
            if ( value >= 0 && value < m_numItems )
            {
                float fMaxFling = ( m_itemWidth + m_itemSpacing ) * ( m_numItems - 1 );

                m_currentVelocity = ( value > m_targetItem ? k_fMaxVelocity : -k_fMaxVelocity );
                m_currentVelocity = m_currentVelocity / fMaxFling * k_fVelocityScalePerItem;
                // This must run before m_targetItem changes, because the distance is measured from
                // the old target.
                float fItemDistance = Mathf.Max( Mathf.Abs( value - m_targetItem ), 1.0f );
                m_targetItem = value;
                m_currentVelocity = m_currentVelocity * k_fVelocityScalePerItem * fItemDistance;
                
                m_fTimeToReachTarget = fItemDistance * k_fTimePerItem;
                m_state = eCarouselState.kCarouselState_Decelerating;

                // Filling the queue with this velocity means a drag that starts during this motion
                // averages it in until four drag samples replace it.
                m_velocityQueue.Clear();
                for ( int i = 0; i < k_nVelocityQueueSize; i++ )
                {
                    m_velocityQueue.Enqueue( m_currentVelocity );
                }
            }
        }
    }
    
    /// <summary>
    /// The item at the current progress lands on basePos. Example: 3 items give fMaxFling 1.2, and
    /// progress 0.5 yields basePos-0.6, basePos, basePos+0.6. A single item has zero spacing and
    /// lands on basePos.
    /// </summary>
    public int CalculatePoints( float basePos, out float[] arrayPos )
    {
        if ( m_numItems == 0 )
        {
            arrayPos = null;
            return 0;
        }
        
        arrayPos = new float[ m_numItems ];

        float fSpacing = ( m_numItems > 1 ? 1.0f / ( m_numItems - 1 ) : 0.0f );
        float fMaxFling = ( m_itemWidth + m_itemSpacing ) * ( m_numItems - 1 );
        
        for ( int i = 0; i < m_numItems; i++ )
        {
            float fItemProgress = i * fSpacing;
            float fOffset = fItemProgress - m_currentProgress;
            arrayPos[i] = basePos + fOffset * fMaxFling;
        }
        
        return m_numItems;
    }

    public bool OnDrag( float fXDist )
    {
        // A zero deltaTime returns before the velocity division below.
        if ( Time.deltaTime == 0.0f || GUIManager.Get.IsDialogOpen )
        {
            return false;
        }
        
        if ( m_numItems <= 1 )
        {
            return false;
        }
        
        // One pixel as a fraction of screen width. A smaller delta cannot start a drag, but it is
        // accepted once dragging.
        float fMinDragLength = 1.0f / Screen.width;
        
        if (( m_state != eCarouselState.kCarouselState_Dragging ) && ( Mathf.Abs( fXDist ) <= fMinDragLength ))
        {
            m_currentVelocity = 0.0f;
            return false;
        }
        
        m_fTotalDragLength += fXDist;
        
        // Example: 0.02 screen widths in 0.016 s gives 1.25, which stays under the ±5 clamp.
        float fClampedVelocity = Mathf.Clamp( fXDist / Time.deltaTime, -k_fMaxVelocity, k_fMaxVelocity );

        float fMaxFling = ( m_itemWidth + m_itemSpacing ) * ( m_numItems - 1 );
        
        // Dragging right lowers progress, which brings earlier items into view, hence the
        // negation. Dividing by fMaxFling converts screen widths to progress.
        m_currentVelocity = -( fClampedVelocity / fMaxFling ) * k_fVelocityScalePerItem;
        
        m_velocityQueue.Enqueue( m_currentVelocity );
        
        if ( m_velocityQueue.Count > k_nVelocityQueueSize )
        {
            m_velocityQueue.Dequeue();
        }

        m_state = eCarouselState.kCarouselState_Dragging;
        return true;
    }

    public void OnRelease()
    {
        // A release while already decelerating keeps the current target and only resets the drag
        // bookkeeping.
        if ( ( m_numItems <= 1 ) || ( m_state == eCarouselState.kCarouselState_Decelerating ) )
        {
            m_velocityQueue.Clear();
            m_fTotalDragLength = 0.0f;
            m_state = eCarouselState.kCarouselState_Decelerating;
            return;
        }

        float fAvgVelocity = 0.0f;
        foreach ( float fVel in m_velocityQueue )
        {
            fAvgVelocity += fVel;
        }
        
        if ( m_velocityQueue.Count > 0 )
        {
            fAvgVelocity /= m_velocityQueue.Count;
        }
        
        m_currentVelocity = fAvgVelocity;

        m_velocityQueue.Clear();
        
        float fSpacing = ( m_numItems > 1 ? 1.0f / ( m_numItems - 1 ) : 0.0f );

        // Find closest item
        float fClosestDist = float.MaxValue;
        // directedItem is the nearest item lying ahead in the direction of the averaged velocity.
        // It stays m_currentItem if no item lies that way.
        float fClosestDir = float.MaxValue;
        int item = 0;
        int directedItem = m_currentItem;
        for ( int i = 0; i < m_numItems; i++ )
        {
            float fItemProgress = i * fSpacing;
            float fOffset = fItemProgress - m_currentProgress;
            if ( Mathf.Abs( fOffset ) < fClosestDist )
            {
                item = i;
                fClosestDist = Mathf.Abs( fOffset );
            }
            if ( (Mathf.Abs(fOffset) < fClosestDir) && (Mathf.Sign(fOffset) == Mathf.Sign(m_currentVelocity)))
            {
                directedItem = i;
                fClosestDir = Mathf.Abs(fOffset);
            }
        }

        float fMaxFling = (m_itemWidth + m_itemSpacing) * (m_numItems - 1);

        // Converts back to screen widths per second so the thresholds below compare in the same
        // units as drag lengths.
        float fLocalVelocity = m_currentVelocity * fMaxFling / k_fVelocityScalePerItem;
        fLocalVelocity = Mathf.Clamp(fLocalVelocity, -k_fMaxVelocity, k_fMaxVelocity);
        float absVelocity = Mathf.Abs(fLocalVelocity);
        float absLengh = Mathf.Abs(m_fTotalDragLength);

        // A short drag or no velocity snaps to the nearest item. A moderate drag steps to the next
        // item in the direction of motion. A strong fling skips several items.
        if (( absLengh < k_fMinDragLength ) || ( absVelocity < float.Epsilon ))
        {
            m_targetItem = item;
        } else if (( absLengh < k_fSingleItemDragLength ) || ( absVelocity < k_fSingleItemDragVelocity ))
        {
            m_targetItem = directedItem;
        }
        else
        {
            // Example: length 0.4 and velocity 2 give strength 0.8, so the target is 3 items past
            // the nearest item. Velocity carries the sign.
            float fStrength = Mathf.Clamp( (absLengh * fLocalVelocity), -1.0f, 1.0f );

            m_targetItem = item + (int) ( fStrength * k_nSwipeItems );

            // Weak strengths truncate to zero items here, so this falls back to the directed
            // neighbour.
            if (m_targetItem == item)
            {
                m_targetItem = directedItem;
            }
        }
        
        if ( m_targetItem < 0 )
        {
            m_targetItem = 0;
        }
        else if ( m_targetItem >= m_numItems )
        {
            m_targetItem = m_numItems - 1;
        }

        // Allows 0.3 s per item from the nearest item, with at least one item's time.
        float fItemDistance = Mathf.Max(Mathf.Abs(m_targetItem - item), 1.0f);
        m_fTimeToReachTarget = fItemDistance * k_fTimePerItem;

        // The slide sound plays only when the carousel will move to a different item.
        if (m_targetItem != item)
        {
            GUIManager.Get.PlaySound(GUIManager.EGUISound.k_eSlide);
        }

        m_state = eCarouselState.kCarouselState_Decelerating;
        m_fTotalDragLength = 0.0f;
    }

    public void UpdateInput(ref bool bOutIsDragged, ref bool bOutIsReleased)
    {
        // Pressing the button records the start x so the first held frame measures its delta from
        // it.
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            m_fLastMouseX = Input.mousePosition.x;
            bOutIsDragged = false;
            bOutIsReleased = false;
        }
        else if ( Input.GetMouseButton( 0 ) )
        {
            // The band is half the item height, which is computed from item width and aspect.
            // Example: a 1920 px wide screen, width 0.5 and aspect 2 give 480 px, so the band is
            // ±240 px around the centre.
            float fDistFromCenter = Mathf.Abs( Input.mousePosition.y - Screen.height / 2.0f );
            float fCarouselWidth = (m_itemWidth * (float) Screen.width) / m_itemAspect;
            if ( ( fDistFromCenter < fCarouselWidth * 0.5f ) )
            {
                float fMouseX = Input.mousePosition.x;
                // The |= keeps the dragged flag set once any OnDrag has succeeded during this
                // press.
                bOutIsDragged |= OnDrag( ( fMouseX - m_fLastMouseX ) / Screen.width );
                m_fLastMouseX = fMouseX;
                bOutIsReleased = false;
            }
            else if ( bOutIsDragged && !bOutIsReleased )
            {
                OnRelease();
                bOutIsReleased = true;
            }
        } else if ( Input.GetMouseButtonUp( 0 ) )
        {
            OnRelease();
            bOutIsReleased = true;
        }
    }
    
    public void Update()
    {        
        float fSpacing = ( m_numItems > 1 ? 1.0f / ( m_numItems - 1 ) : 0.0f );
        float fTargetProgress = m_targetItem * fSpacing;
        // Taken before the state changes, so deceleration can tell whether progress has crossed
        // the target.
        float fFlingDist = fTargetProgress - m_currentProgress;

        switch ( m_state )
        {
            case eCarouselState.kCarouselState_Stopped:
            {
                m_currentProgress = fTargetProgress;
                break;
            }
            
            case eCarouselState.kCarouselState_Dragging:
            {
                m_currentProgress += m_currentVelocity * Time.deltaTime;
                m_currentProgress = Mathf.Clamp01( m_currentProgress );

                break;
            }
            
            case eCarouselState.kCarouselState_Decelerating:
            {
                m_currentProgress = Mathf.SmoothDamp( m_currentProgress, fTargetProgress, ref m_currentVelocity, m_fTimeToReachTarget );
                
                float fFlingDistNew = fTargetProgress - m_currentProgress;

                float fMaxFling = ( m_itemWidth + m_itemSpacing ) * ( m_numItems - 1 );
                // One pixel in progress units, since full progress spans fMaxFling×Screen.width
                // pixels.
                float fInvCarouselWidth = 1.0f / fMaxFling / Screen.width;

                // Only when GetBounce returns zero does the carousel snap and stop. Otherwise it
                // stays Decelerating while SmoothDamp keeps easing.
                if( GUIManager.GetBounce() == 0.0f )
                {
                    // Stops when progress overshoots the target, comes within 3 pixels of it, or
                    // the velocity points away from it.
                    if ( ( (Mathf.Sign( fFlingDistNew ) != Mathf.Sign( fFlingDist ))
                        || (Mathf.Abs( fFlingDistNew ) < fInvCarouselWidth * k_fResetNumPixels )
                        || (Mathf.Sign( fFlingDistNew ) != Mathf.Sign( m_currentVelocity )) ) )
                    {
                        m_currentProgress = fTargetProgress;
                        m_currentVelocity = 0.0f;
                        m_state = eCarouselState.kCarouselState_Stopped;
                    }
                }
                
                m_currentProgress = Mathf.Clamp01( m_currentProgress);
                
                break;
            }
        }
        
        if ( m_numItems > 1 )
        {
            // Example: 5 items and progress 0.6 give 2.4, which rounds to item 2.
            m_currentItem = (int) System.Math.Round( m_currentProgress * (float)( m_numItems - 1 ) );
        }
    }
    
    /// <summary>
    /// Snaps straight to the target, and Update's Stopped case keeps it there.
    /// </summary>
    public void Stop()
    {
        float fSpacing = 1.0f / ( m_numItems - 1 );
        float fTargetProgress = m_targetItem * fSpacing;

        m_state = eCarouselState.kCarouselState_Stopped;
        m_currentVelocity = 0.0f;
        m_currentProgress = fTargetProgress;
    }
    
    /// <summary>
    /// Jumps to nItem with no animation or sound.
    /// </summary>
    public void SetItem( int nItem )
    {
        m_targetItem = nItem;
        Stop();
    }
    
    public void DrawDots(    Texture texDot,
                            Texture texCurrDot,
                            float   fDotBottomY,
                            float   fDotSize,
                            float   fDotSpace )
    {
        // Dot size and spacing are fractions of screen width. The row starts at (1-total)/2 so it
        // is centred. Example: 5 dots of 0.02 with 0.01 gaps give a total of 0.14, starting at
        // 0.43.
        float fDotWidthTotal = fDotSize * (float)( m_numItems ) + fDotSpace * (float)( m_numItems - 1 );
        float fSpaceX = fDotSpace * Screen.width;

        Rect rectDot = GUIManager.CreateRectAspect( ( 1.0f - fDotWidthTotal ) * 0.5f,
                                                    fDotBottomY,
                                                    fDotSize,
                                                    1.0f );
        // fDotBottomY marks the bottom edge, so the rect moves up by its own height.
        rectDot.y -= rectDot.height;

        for ( int i = 0; i < m_numItems; i++ )
        {
            if ( i == this.CurrentItem )
            {
                GUI.DrawTexture( rectDot, texCurrDot );
            }
            else
            {
                GUI.DrawTexture( rectDot, texDot );
            }
            
            // Advances by the dot width plus the gap, which was converted to pixels.
            rectDot.x += rectDot.width + fSpaceX;
        }
    }
}
