-- Say with me: the guide opens each card's recorder, and a graded card moves on.
function IntoScene()
    OpenGuide()
end

function Grade(grade)
    self:SwitchReady()
end
